/*
 * Carries the per-aggregate outcome of an associated-user edit check: the aggregate examined and
 * whether editing it may proceed.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowAssociatedUserBeginEditResult : IBeginEditResult
    {
        public WorkflowAssociatedUserBeginEditResult(AggregateRoot target, bool succeed = true)
        {
            // A target is required, so every result can be traced back to its aggregate.
            Target = target ?? throw new ArgumentNullException(nameof(target));
            Succeeded = succeed;
        }

        public AggregateRoot Target { get; }

        public bool Succeeded { get; }
    }
}
