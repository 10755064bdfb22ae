/*
 * Removes a local resource custom field from one expense of a travel. It first checks that the
 * expense is defined in the travel's proposal expense library and that the field definition
 * exists. Only the travel object is changed; nothing is written back here.
 */
using System;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Defines a services used to remove the <see cref="LocalResourceCustomField"/>
    /// reference from a <see cref="Travel"/> expense.
    /// </summary>
    public sealed class RemoveTravelExpenseLocalFieldService : IRemoveTravelExpenseLocalFieldService
    {
        /// <summary>
        /// Resolves the expense library and custom field repositories on each call.
        /// </summary>
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveTravelExpenseLocalFieldService"/> type.
        /// </summary>
        /// <param name="provider">The provider instance.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="provider"/> is <c>null</c>.
        /// </exception>
        public RemoveTravelExpenseLocalFieldService(IServiceProvider provider)
            => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        /// <inheritdoc/>
        public async Task RemoveAsync(Travel travel, EntityId expense, EntityId definition)
        {
            if (travel == null) { throw new ArgumentNullException(nameof(travel)); }
            if (expense == null) { throw new ArgumentNullException(nameof(expense)); }
            if (definition == null) { throw new ArgumentNullException(nameof(definition)); }

            var expenseLibrary = this.provider.GetService<ITravelExpenseLibraryRepository>();
            var library = await expenseLibrary.FindByProposalAsync(travel.Proposal);
            // The expense id must name a definition in the proposal's library. Otherwise
            // TravelExpenseDefinitionNotFoundException is thrown before the field lookup.
            var expenseDefinition = library.GetExpenseDefinitionBy(expense);
            if (expenseDefinition == null) { throw new TravelExpenseDefinitionNotFoundException(expense); }

            var localFieldRepository = this.provider.GetService<ILocalResourceCustomFieldRepository>();
            // An unknown field definition throws here, so the travel is left untouched.
            var localFieldDefinition = await localFieldRepository.FindByAsync(definition)
                ?? throw new InvalidOperationException("Local Field not found.");

            // The field is removed by the id of the definition found in the repository, paired
            // with the expense id as given.
            travel.RemoveLocalResourceField(expense, localFieldDefinition.Id);
        }
    }
}
