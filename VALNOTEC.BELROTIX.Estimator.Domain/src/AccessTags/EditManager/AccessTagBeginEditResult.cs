/*
 * Immutable outcome of an access-tag begin-edit check, pairing the target aggregate with a success
 * flag. AccessTagEditManager builds succeeded instances for the aggregates it approves.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.EditManager
{
    public sealed class AccessTagBeginEditResult : IBeginEditResult
    {
        /// <summary>
        /// A null target throws ArgumentNullException, so Target is never null.
        /// </summary>
        public AccessTagBeginEditResult(AggregateRoot target, bool succeeded)
        {
            Target = target ?? throw new ArgumentNullException(nameof(target));
            Succeeded = succeeded;
        }
        public AggregateRoot Target { get; }
        public bool Succeeded { get; }
    }
}
