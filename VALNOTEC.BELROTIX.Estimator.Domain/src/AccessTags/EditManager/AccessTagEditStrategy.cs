/*
 * Decides, for a batch of aggregates, whether the context user may begin editing each one by
 * treating every aggregate as a taggable component and asking the access service for one verdict
 * per component. The service is resolved from the provider on every BeginEdit call, and each
 * verdict is paired with its aggregate in an AccessTagBeginEditResult.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IServiceProvider = System.IServiceProvider;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.EditManager
{
    public sealed class AccessTagEditStrategy : IEditStrategy
    {
        private readonly IServiceProvider provider;

        public AccessTagEditStrategy(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IEnumerable<IBeginEditResult>> BeginEdit(
            EntityId userId,
            params AggregateRoot[] aggregates)
        {
            var service = provider.GetService<IContextUserCanAccessTaggableService>();
            var taggables = GetTaggables(aggregates);
            var validations = await service.CanAccessAsync(taggables);

            // Exactly one result per aggregate is required; any other count aborts the whole batch
            // instead of returning partial results.
            if (validations.Results.Length != aggregates.Length)
                throw new System.InvalidOperationException("Invalid aggregates");

            var res = new List<AccessTagBeginEditResult>();

            foreach (var validation in validations.Results)
            {
                // Results are matched by comparing the component Source with the aggregate Id, so
                // the output follows the result order rather than the input order, and First
                // throws if no aggregate matches.
                var aggregate = aggregates
                    .First(a => a.Id == validation.Component.Source);
                res.Add(new AccessTagBeginEditResult(aggregate, validation.CanAccess));
            }

            return res;
        }

        private ITaggableComponent[] GetTaggables(AggregateRoot[] aggregates)
        {
            return aggregates
                .Select(a => a as ITaggableComponent)
                .ToArray();
        }

        public Task EndEdit(params AggregateRoot[] aggregates)
        {
            throw new NotImplementedException();
        }
    }
}
