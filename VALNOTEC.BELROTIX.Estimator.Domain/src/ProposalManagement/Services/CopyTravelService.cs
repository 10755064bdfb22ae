/*
 * Copies a travel under a new id and name into a breakdown structure, either within its own
 * proposal or into a proposal and structure passed in. Both public methods check their arguments
 * and reject a name already used in the target structure. They then build the copy with the travel
 * factory, store it, and can go on to duplicate the travel's estimates. Estimates are copied only
 * when the source already belongs to the target breakdown structure. The private helper reads
 * those estimates and writes one copy per estimate pointing at the new travel. Repositories are
 * resolved from the provider on every call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// A service used to copy <see cref="Travel"/> instances.
    /// </summary>
    public sealed class CopyTravelService : ICopyTravelService
    {
        /// <summary>
        /// Source of the travel and estimate repositories; each call resolves what it needs, so no
        /// repository is kept between calls.
        /// </summary>
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyTravelService"/> type.
        /// </summary>
        /// <param name="provider">The provider used to supply repository instances.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="provider"/> is <c>null</c>.
        /// </exception>
        public CopyTravelService(IServiceProvider provider)
            => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        /// <inheritdoc/>
        public async Task<Travel> CopyAsync(Travel sourceTravel,
                                            ProposalBreakdownStructure pbs,
                                            EntityId targetId,
                                            StandardName targetName,
                                            bool copyEstimates)
        {
            if (sourceTravel == null) { throw new ArgumentNullException(nameof(sourceTravel)); }
            if (pbs == null) { throw new ArgumentNullException(nameof(pbs)); }
            if (targetName == null) { throw new ArgumentNullException(nameof(targetName)); }
            // The target structure must belong to the source travel's proposal.
            // CopyToProposalAsync does not compare against the source's proposal.
            if (sourceTravel.Proposal != pbs.Proposal) { throw new ProposalMismatchException(sourceTravel.Proposal, pbs.Proposal); }

            var repository = this.provider.GetService<ITravelRepository>();
            // Travel names are unique per breakdown structure, and this check runs before anything
            // is created. For example, copying into a structure that already holds a travel with
            // the target name throws before any write.
            if (await repository.ExistsAsync(pbs.Id, targetName)) { throw new DuplicatedTravelException(targetName); }

            // Destination, identity and expenses are reused from the source, so the copy differs
            // from it only in id, name and breakdown structure.
            var copy = Travel.Factory.CopyFrom(sourceTravel,
                                               targetId,
                                               pbs.Proposal,
                                               pbs.Id,
                                               targetName,
                                               sourceTravel.Destination,
                                               sourceTravel.Identity,
                                               sourceTravel.GetExpenses());
            // The new travel is stored before its estimates, so each estimate copy created
            // afterwards refers to the id of a travel that has already been created.
            await repository.CreateAsync(copy);

            // With copyEstimates true but a source from another breakdown structure, the method
            // returns a stored travel with no estimates copied.
            if (copyEstimates && sourceTravel.ProposalBreakdownStructure == pbs.Id)
            {
                await this.CopyEstimates(sourceTravel, copy);
            }

            return copy;
        }

        /// <inheritdoc/>
        public async Task<Travel> CopyToProposalAsync(Travel sourceTravel,
                                                      TravelAggregateInfo aggregateInfo,
                                                      EntityId targetId,
                                                      StandardName targetName,
                                                      DestinationInfo targetDestination,
                                                      ResourceIdentity targetIdentity,
                                                      IEnumerable<Model.TravelExpense> targetExpenses,
                                                      bool copyEstimates)
        {
            if (sourceTravel == null) { throw new ArgumentNullException(nameof(sourceTravel)); }
            if (aggregateInfo == null) { throw new ArgumentNullException(nameof(aggregateInfo)); }
            if (targetName == null) { throw new ArgumentNullException(nameof(targetName)); }
            // This checks only that the given proposal and structure agree with each other; the
            // source travel may belong to another proposal.
            if (aggregateInfo.Proposal.Id != aggregateInfo.PBS.Proposal)
            {
                throw new ProposalMismatchException(aggregateInfo.Proposal.Id, aggregateInfo.PBS.Proposal);
            }

            var repository = this.provider.GetService<ITravelRepository>();
            if (await repository.ExistsAsync(aggregateInfo.PBS.Id, targetName))
            {
                throw new DuplicatedTravelException(targetName);
            }

            // Unlike CopyAsync, destination, identity and expenses come from the caller, so they
            // can differ from the source's values.
            var copy = Travel.Factory.CopyFrom(sourceTravel,
                                               targetId,
                                               aggregateInfo.Proposal.Id,
                                               aggregateInfo.PBS.Id,
                                               targetName,
                                               targetDestination,
                                               targetIdentity,
                                               targetExpenses);
            await repository.CreateAsync(copy);

            // As in CopyAsync, estimates follow only when the source already sits in the target
            // breakdown structure.
            if (copyEstimates && sourceTravel.ProposalBreakdownStructure == aggregateInfo.PBS.Id)
            {
                await this.CopyEstimates(sourceTravel, copy);
            }

            return copy;
        }

        /// <summary>
        /// Duplicates every estimate of the source travel onto the target. Task, spread info and
        /// expenses are kept, while the travel and breakdown structure are taken from the target.
        /// </summary>
        private async Task CopyEstimates(Travel sourceTravel, Travel targetTravel)
        {
            var estimateRepository = this.provider.GetService<ITravelEstimateRepository>();
            foreach (var estimate in await estimateRepository.FindByTravelAsync(sourceTravel.Id))
            {
                // Each copy gets a fresh id from EntityId.NextId, so the source estimates keep
                // their own ids and are not modified.
                var copyEstimate = TravelEstimate.Factory.CopyFrom(estimate,
                                                                   EntityId.NextId(),
                                                                   (SpreadInfo)estimate.Info,
                                                                   estimate.Expenses,
                                                                   targetTravel.Id,
                                                                   estimate.Task,
                                                                   targetTravel.ProposalBreakdownStructure);
                // Estimates are stored one at a time, each awaited before the next is built.
                await estimateRepository.CreateAsync(copyEstimate);
            }
        }
    }
}
