/*
 * Adapts a generic edit manager to lock-based editing. Successful begin-edit results are wrapped
 * as lock results, and edit actions are mapped to create, update or delete strategies that
 * subclasses supply. A rejected edit becomes an exception carrying the lock that blocked it, and
 * type registration is checked against a lock register.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    public abstract class LockEditManager<TAggregate> : EditManager<TAggregate, LockBeginEditResult>, ILockEditManager
        where TAggregate : AggregateRoot
    {
        public LockEditManager(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Each succeeded aggregate becomes one response with its own LockBeginEditResult, in the
        /// same order; an empty array yields an empty collection.
        /// </summary>
        protected sealed override EditResponseCollection GetAllSucceeded(params AggregateRoot[] succeeded)
            => new EditResponseCollection(succeeded.Select(s => new EditResponse(new LockBeginEditResult(s))).ToArray());

        /// <summary>
        /// Any action other than Create, Update or Delete throws NotImplementedException.
        /// </summary>
        protected override IEditStrategy GetEditStrategy(EditAction action) => action switch
        {
            EditAction.Create => GetCreateStrategy(provider),
            EditAction.Update => GetUpdateStrategy(provider),
            EditAction.Delete => GetDeleteStrategy(provider),
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// Subclasses override only the actions they support; the rest throw when requested.
        /// </summary>
        protected virtual IEditStrategy GetCreateStrategy(IServiceProvider provider) => throw new NotImplementedException();

        protected virtual IEditStrategy GetUpdateStrategy(IServiceProvider provider) => throw new NotImplementedException();

        protected virtual IEditStrategy GetDeleteStrategy(IServiceProvider provider) => throw new NotImplementedException();

        /// <summary>
        /// The cast assumes reason is a LockBeginEditResult; any other result type throws
        /// InvalidCastException.
        /// </summary>
        protected override EditException GetException(TAggregate aggregate, IBeginEditResult reason)
            => new EntityLockedException(aggregate, ((LockBeginEditResult)reason).Lock);

        /// <summary>
        /// Sealed, so every subclass answers from LockAggregateRegister rather than its own rule.
        /// </summary>
        protected sealed override bool IsRegistered(Type type) => LockAggregateRegister.IsRegistered(type);
    }
}
