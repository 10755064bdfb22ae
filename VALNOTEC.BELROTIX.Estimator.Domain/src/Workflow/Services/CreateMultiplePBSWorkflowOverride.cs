/*
 * Groups the step override requests for one PBS, identified by its element name rather than an id.
 * Both values are kept as given, with no null check.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services {
    public sealed class CreateMultiplePBSWorkflowOverride {

        public CreateMultiplePBSWorkflowOverride(ElementName pbsName, CreatePBSWorkflowOverride[] pbsStepOverrides) {
            PBSName = pbsName;
            PBSStepOverrides = pbsStepOverrides;
        }

        public ElementName PBSName { get; }
        public CreatePBSWorkflowOverride[] PBSStepOverrides { get; }

    }
}
