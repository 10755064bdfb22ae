using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// Base for the layers that guard a repository: each write asks the layer's strategy whether
    /// the current user may edit the aggregates, passes on the allowed ones and records the
    /// refused ones in the exception handler shared by the layers of the same provider.
    /// </summary>
    public abstract class EditManager<TAggregate, TResult> : IEditManager, IEditExceptionContainer
        where TAggregate : AggregateRoot
        where TResult : IBeginEditResult
    {
        protected readonly IServiceProvider provider;

        protected EditManager(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public EditExceptionHandler ExceptionHandler => EditExceptionHandler.For(provider);

        public async Task<EditResponseCollection> BeginEditAsync(EditAction action, params AggregateRoot[] aggregates)
        {
            if (aggregates == null)
            {
                throw new ArgumentNullException(nameof(aggregates));
            }

            if (await CanSkipValidationAsync(aggregates, action))
            {
                return GetAllSucceeded(aggregates);
            }

            var strategy = GetEditStrategy(aggregates.Cast<TAggregate>().ToArray(), action);
            var results = await strategy.BeginEdit(GetUserId(), aggregates);

            return new EditResponseCollection(results.Select(r => new EditResponse(r)).ToArray());
        }

        /// <summary>
        /// True when the edit of the aggregate may go ahead; a refused edit is recorded, not
        /// thrown.
        /// </summary>
        protected async Task<bool> CanEditAsync(EditAction action, TAggregate aggregate)
        {
            var response = await BeginEditAsync(action, aggregate);
            var failed = response.GetFailed<TResult>().ToArray();

            RecordFailed(failed);

            return failed.Length == 0;
        }

        protected void RecordFailed(params TResult[] failed)
        {
            foreach (var result in failed)
            {
                ExceptionHandler.Record(GetException((TAggregate)result.Target, result));
            }
        }

        /// <summary>
        /// An edit of no aggregates, or of a type this layer does not guard, needs no check.
        /// </summary>
        protected virtual Task<bool> CanSkipValidationAsync(AggregateRoot[] aggregates, EditAction action)
        {
            return System.Threading.Tasks.Task.FromResult(aggregates.Length == 0 || !IsRegistered(typeof(TAggregate)));
        }

        protected virtual IEditStrategy GetEditStrategy(TAggregate[] aggregates, EditAction action)
        {
            return GetEditStrategy(action);
        }

        protected abstract IEditStrategy GetEditStrategy(EditAction action);

        protected abstract EditResponseCollection GetAllSucceeded(params AggregateRoot[] succeeded);

        protected abstract EditException GetException(TAggregate aggregate, IBeginEditResult reason);

        protected abstract bool IsRegistered(Type type);

        private EntityId GetUserId()
        {
            return provider.GetService<IDomainDispatcher>().Context.UserId;
        }
    }
}
