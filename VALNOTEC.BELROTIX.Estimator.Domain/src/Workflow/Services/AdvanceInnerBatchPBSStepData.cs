/*
 * Carries one item of a batch advance: the PBS id to move and the comment handed to its step
 * assignment's Advance call.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services {
    public sealed class AdvanceInnerBatchPBSStepData {
        public AdvanceInnerBatchPBSStepData(EntityId pbs, StandardText advanceComment) {
            PBS = pbs;
            AdvanceComment = advanceComment;
        }

        public EntityId PBS { get; }
        public StandardText AdvanceComment { get; }
    }
}
