/*
 * Turns a "PBS step assignment created" workflow event into a collaboration record. The PBS is
 * found through the assignment's Source. The data then carries that PBS's name, the proposal-level
 * PBSName and the current step's name. A newly created assignment has no previous step and no
 * comment, so neither is filled in. Repositories are taken from the service provider at
 * construction.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
    public sealed class OnPBSWorkflowStepAssignmentCreated :
        ProposalBreakdownStructureDomainEventHandlerBase<WorkflowPBSStepAssignmentCreated,
            PBSWorkflowStepAssignmentCreatedData>,
        IDomainEventHandler<WorkflowPBSStepAssignmentCreated>
    {
        private IProposalBreakdownStructureRepository pbsRepository;
        private IWorkflowStepRepository stepRepository;

        public OnPBSWorkflowStepAssignmentCreated(IServiceProvider provider) : base(provider)
        {
            pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
            stepRepository = provider.GetService<IWorkflowStepRepository>();
        }

        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(WorkflowPBSStepAssignmentCreated @event) 
            => await pbsRepository.FindByAsync(@event.Assignment.Source);

        protected override async Task<PBSWorkflowStepAssignmentCreatedData> GetData(ProposalBreakdownStructure source,
            Proposal container, WorkflowPBSStepAssignmentCreated @event)
        {
            // PBSName is not on the PBS itself; it comes from the general info of the proposal
            // that contains it.
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);
            var data = new PBSWorkflowStepAssignmentCreatedData
                { PBS = source.Name.Value, PBSName = generalInfo.PBSName.Value};
            // Only one step lookup is needed here, unlike the advanced, overridden and rejected
            // handlers, which also resolve a previous step.
            data.CurrentStep = (await stepRepository.FindByAsync(@event.Assignment.CurrentStep)).Name.ToString();
            return data;
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The domain event type is WorkflowPBSStepAssignmentCreated, while the collaboration
            // event produced here is PBSWorkflowStepAssignmentCreated.
            return new PBSWorkflowStepAssignmentCreated(
                args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
