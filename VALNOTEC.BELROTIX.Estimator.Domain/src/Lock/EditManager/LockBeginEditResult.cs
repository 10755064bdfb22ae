/*
 * Holds the outcome of starting an edit on one aggregate: the target plus optional lock
 * information, where supplying no lock means the edit may proceed.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    public sealed class LockBeginEditResult : IBeginEditResult
    {
        public LockBeginEditResult(AggregateRoot target) 
            : this(target, null)
        {
        }

        public LockBeginEditResult(AggregateRoot target, ILockInfo @lock)
        {
            Target = target ??
                throw new ArgumentNullException(nameof(target));
            Lock = @lock;
        }

        public AggregateRoot Target { get; }

        public ILockInfo Lock { get; }

        public bool Succeeded
        {
            get
            {
                // Success is defined only by the absence of lock information, so the
                // single-argument constructor always yields a succeeded result.
                return Lock == null;
            }
        }
    }
}
