using System;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Defines a services used to remove the <see cref="IndirectPool"/>
    /// reference from a <see cref="Travel"/> instance.
    /// </summary>
    public sealed class RemoveTravelExpenseIndirectPoolService : IRemoveTravelExpenseIndirectPoolService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveTravelExpenseIndirectPoolService"/> type.
        /// </summary>
        /// <param name="provider">The provider instance.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="provider"/> is <c>null</c>.
        /// </exception>
        public RemoveTravelExpenseIndirectPoolService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <inheritdoc/>
        public async Task Remove(Travel travel, EntityId expense)
        {
            if (travel == null) { throw new ArgumentNullException(nameof(travel)); }
            if (expense == null) { throw new ArgumentNullException(nameof(expense)); }

            var repository = this.provider.GetService<ITravelExpenseLibraryRepository>();
            // The library is not checked for null here, unlike when expenses are created.
            var library = await repository.FindByProposalAsync(travel.Proposal);
            // The expense must be defined in the travel's proposal library before its pool can be
            // cleared.
            var element = library.GetExpenseDefinitionBy(expense)
                ?? throw new TravelExpenseDefinitionNotFoundException(expense);

            // Clearing is done by assigning the empty pool value rather than removing the entry;
            // the travel is changed in memory only and must be saved by the caller.
            travel.AssignIndirectPool(element.Id, IndirectPoolInfo.Empty);
        }
    }
}
