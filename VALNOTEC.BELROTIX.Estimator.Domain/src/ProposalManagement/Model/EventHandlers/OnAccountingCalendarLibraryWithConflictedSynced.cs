/*
 * Removes conflicted accounting calendar hours from a synced library once no other part of the
 * proposal still uses them. The ids of the library's conflicted hours are narrowed in turn by the
 * direct rate table, resource alias and proposal general info repositories. Only the ids left
 * after all three filters are removed, and the library is then handed to its repository's Update.
 * Every path returns an empty response.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnAccountingCalendarLibraryWithConflictedSynced : IDomainEventHandler<AccountingCalendarLibraryWithConflictedSynced>
    {
        /// <summary>
        /// Repositories are resolved from this provider on each call; the constructor rejects a
        /// null provider.
        /// </summary>
        private readonly IServiceProvider provider;

        public OnAccountingCalendarLibraryWithConflictedSynced(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(AccountingCalendarLibraryWithConflictedSynced @event, IDomainContext context)
        {
            var conflictedIds = @event.Library.GetConflictedAccountingCalendarHours().Select(cd => cd.Id);
            var repository = provider.GetService<IDirectRateTableRepository>();

            // Each call returns the ids the repository reports unused for the proposal, and that
            // result replaces the set, so an id survives only if all three return it: for example
            // {A,B,C} may become {A,C}, then {C}, then {C}, and only C is removed.
            conflictedIds = await repository.GetUnusedAccountingCalendarIdsAsync(@event.Library.Proposal, conflictedIds);
            // When nothing is left, this returns at once, so the later repositories are never
            // queried and the library is not updated.
            if (conflictedIds.Count() == 0) return DomainEventResponse.Empty;

            var aliasRepository = provider.GetService<IResourceAliasRepository>();
            conflictedIds = await aliasRepository.GetUnusedAccountingCalendarIdsAsync(@event.Library.Proposal, conflictedIds);
            if (conflictedIds.Count() == 0) return DomainEventResponse.Empty;

            var generalInfoRepository = provider.GetService<IProposalGeneralInfoRepository>();
            conflictedIds = await generalInfoRepository.GetUnusedAccountingCalendarIdsAsync(@event.Library.Proposal, conflictedIds);
            if (conflictedIds.Count() == 0) return DomainEventResponse.Empty;

            // Runs only after every filter, so an id still used through any of the three
            // repositories stays in the library.
            @event.Library.RemoveConflictedAccountingCalendarHours(conflictedIds);

            var target = provider.GetService<IAccountingCalendarLibraryRepository>();
            target.Update(@event.Library);

            return DomainEventResponse.Empty;
        }
    }
}
