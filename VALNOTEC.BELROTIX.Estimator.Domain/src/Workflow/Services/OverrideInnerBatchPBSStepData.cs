/*
 * Holds input for one PBS in a batch: its id, a target step id and a comment, all fixed at
 * construction.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services {
    public sealed class OverrideInnerBatchPBSStepData {
        public OverrideInnerBatchPBSStepData(EntityId pbs, EntityId nextStep, StandardText advanceComment) {
            PBS = pbs;
            NextStep = nextStep;
            // The advanceComment argument is stored as OverrideComment.
            OverrideComment = advanceComment;
        }

        public EntityId PBS { get; }
        public EntityId NextStep { get; }
        public StandardText OverrideComment { get; }
    }
}
