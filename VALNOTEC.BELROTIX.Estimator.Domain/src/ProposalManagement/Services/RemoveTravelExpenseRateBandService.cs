using System;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Defines a services used to remove the <see cref="RateBand"/>
    /// reference from a <see cref="Travel"/> instance.
    /// </summary>
    public sealed class RemoveTravelExpenseRateBandService : IRemoveTravelExpenseRateBandService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveTravelExpenseRateBandService"/> type.
        /// </summary>
        /// <param name="provider">The provider instance.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="provider"/> is <c>null</c>.
        /// </exception>
        public RemoveTravelExpenseRateBandService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <inheritdoc/>
        public async Task Remove(Travel travel, EntityId expense)
        {
            if (travel == null) { throw new ArgumentNullException(nameof(travel)); }
            if (expense == null) { throw new ArgumentNullException(nameof(expense)); }

            var repository = this.provider.GetService<ITravelExpenseLibraryRepository>();
            var library = await repository.FindByProposalAsync(travel.Proposal);
            // The expense must exist in the travel's proposal library before its rate band can be
            // cleared.
            var element = library.GetExpenseDefinitionBy(expense)
                ?? throw new TravelExpenseDefinitionNotFoundException(expense);

            // An empty rate band value clears the reference; the travel is changed in memory only.
            travel.AssignRateBand(element.Id, RateBandInfo.Empty);
        }
    }
}
