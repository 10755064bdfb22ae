/*
 * Deletes a batch of entities by id and reports each outcome as a success, a failure or a
 * not-found result. The subclass permission check runs first. Then each id is looked up, and
 * missing ids are recorded as not found. All entities that were found are passed to the repository
 * in a single delete call. A partial failure from that call is split into per-item successes and
 * failures, and a forbidden exception is turned into failures for the requested ids.
 */
using VALNOTEC.BELROTIX.Estimator.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public abstract class DeleteMultipleElementsService<TEntity, TRepository> : IDeleteMultipleElementsService
        where TEntity : AggregateRoot
        where TRepository : IRepository<TEntity>
    {
        private readonly TRepository repository;

        /// <summary>
        /// Subclasses refuse the delete by throwing EstimatorActivityForbiddenException, and
        /// DeleteAsync catches it. The resolver can be null because DeleteAsync passes on its
        /// optional argument unchanged.
        /// </summary>
        protected abstract void EnsureCanDelete(Func<FeatureId, PermissionSet, bool> permissionResolver);

        public DeleteMultipleElementsService(TRepository repository)
        {
            if (repository == null)
            {
                throw new ArgumentNullException(nameof(repository));
            }

            this.repository = repository;
        }

        public async Task<BatchDomainResult> DeleteAsync(IEnumerable<EntityId> elements, Func<FeatureId, PermissionSet, bool> permissionResolver = null)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            var succeeded = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();
            var notFound = new List<DomainNotFoundResult>();
            
            try
            {
                // The check runs before any lookup, so a refusal here means the repository is
                // never queried.
                this.EnsureCanDelete(permissionResolver);
                var entitiesToDelete = new List<TEntity>();
                // Lookups are awaited one at a time, and a duplicate id is fetched and queued
                // again.
                foreach (var id in elements)
                {
                    var e = await this.repository.FindByAsync(id);
                    if(e == null)
                    {
                        notFound.Add(new DomainNotFoundResult(id));
                        continue;
                    }

                    entitiesToDelete.Add(e); 
                }

                try
                {
                    // Only found entities reach this call, so a not-found id is never also
                    // reported as succeeded or failed.
                    await this.repository.DeleteAsync(entitiesToDelete);
                    succeeded.AddRange(entitiesToDelete.Select(e => new DomainSuccessResult(e)));
                }
                catch (EditCollectionException ex)
                {
                    // EditCollectionException carries per-item errors, which become failures keyed
                    // by each error's Id. The items it reports as succeeded out of
                    // entitiesToDelete become successes, so one bad item does not fail the whole
                    // batch.
                    failed.AddRange(ex.GetExceptions().Select(e => new DomainFailResult(e.Id, e.Message)));
                    succeeded.AddRange(ex.GetSucceededItems(entitiesToDelete).Select(d => new DomainSuccessResult(d)));

                }
            }
            catch (EstimatorActivityForbiddenException ex  )
            {
                // When EnsureCanDelete throws, no lookup has run. For example, for ids A and B the
                // result holds two failures carrying the exception message, and Success and
                // NotFound stay empty.
                failed.AddRange(elements.Select(e => new DomainFailResult(e, ex.Message)));
            }

            // The three lists are returned even when empty, and any other exception propagates to
            // the caller.
            return new BatchDomainResult()
            {
                Success = succeeded,
                Failed = failed,
                NotFound = notFound
            };
        }
    }
}
