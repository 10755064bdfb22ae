/*
 * Specializes the generic edit manager for access tags by supplying its hooks: which types it
 * covers, which edit strategy runs, how successes are reported and what exception a failure
 * becomes.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.EditManager
{
    public abstract class AccessTagEditManager<TAggregate> : Domain.EditManager.EditManager<TAggregate, AccessTagBeginEditResult>, IAccessTagEditManager
            where TAggregate : AggregateRoot
    {
        public AccessTagEditManager(IServiceProvider provider) : base(provider)
        {
        }
        /// <summary>
        /// Wraps each aggregate in a succeeded result, in input order; an empty array yields an
        /// empty collection.
        /// </summary>
        protected sealed override EditResponseCollection GetAllSucceeded(params AggregateRoot[] succeeded) =>
            new EditResponseCollection(succeeded.Select(s => new EditResponse(new AccessTagBeginEditResult(s, true))).ToArray());

        protected override IEditStrategy GetEditStrategy(EditAction action) =>
            new AccessTagEditStrategy(provider);

        /// <summary>
        /// The failure reason is not inspected, so every failure becomes the same
        /// missing-access-tags exception for the aggregate.
        /// </summary>
        protected override EditException GetException(TAggregate aggregate, IBeginEditResult reason) =>
            new AccessTagValidUserEntityException(aggregate);

        /// <summary>
        /// Sealed so subclasses cannot widen coverage beyond the types listed in
        /// AccessTagAggregateRegister.
        /// </summary>
        protected sealed override bool IsRegistered(Type type) =>
            AccessTagAggregateRegister.IsRegistered(type);
    }
}
