/*
 * Edit failure that names the aggregate lacking the needed access tags. Its Id comes from that
 * target, and a null target is rejected when the exception is built.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.EditManager
{
    public sealed class AccessTagValidUserEntityException : EditException
    {
        public AccessTagValidUserEntityException(AggregateRoot target)
        {
            Target = target ?? throw new ArgumentNullException(nameof(target));
        }

        public AggregateRoot Target { get; }
        /// <summary>
        /// Read through Target on each access, so it follows the target's current Id.
        /// </summary>
        public override EntityId Id => Target.Id;

        protected override string GetMessage() => "Missing access tags";
    }
}
