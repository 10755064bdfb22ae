/*
 * Builds one travel expense per entry in a map from expense definition id to resource identity.
 * The entries are checked against the proposal's travel expense library. The map must match the
 * library's size and every key must name a definition in it, otherwise an exception is thrown and
 * no array is returned. Nothing is stored here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Defines a service used to create travel expenses.
    /// </summary>
    public sealed class CreateTravelExpenseService : ICreateTravelExpenseService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateTravelExpenseService"/> type.
        /// </summary>
        /// <param name="provider">The provider instance.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="provider"/> is <c>null</c>.
        /// </exception>
        public CreateTravelExpenseService(IServiceProvider provider)
            => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        /// <inheritdoc/>
        public async Task<Model.TravelExpense[]> CreateAsync(
            EntityId proposal,
            IDictionary<EntityId, ResourceIdentity> expensesInfo)
        {
            if (proposal == null) { throw new ArgumentNullException(nameof(proposal)); }

            var repository = this.provider.GetService<ITravelExpenseLibraryRepository>();
            var library = await repository.FindByProposalAsync(proposal)
                ?? throw new TravelExpenseLibraryDataNotFoundException(proposal);

            // Given entries with an empty library, this more specific error wins over the general
            // count check. For example, 2 entries against 0 definitions fail here.
            if (expensesInfo.Count > 0 && library.Count == 0)
            {
                throw new InvalidOperationException("No Travel Expenses found in Library.");
            }

            // Sizes must match exactly: a library of 3 definitions with 2 entries throws, so an
            // identity is needed for every library expense.
            if (expensesInfo.Count != library.Count)
            {
                throw new InvalidOperationException("Travel Expenses data mismatch.");
            }

            int index = 0;
            // The array follows the dictionary's enumeration order, not the library's order.
            var expenses = new Model.TravelExpense[expensesInfo.Count];
            foreach (var kvp in expensesInfo)
            {
                var template = library.GetExpenseDefinitionBy(kvp.Key);
                if (template == null) { throw new TravelExpenseDefinitionNotFoundException(kvp.Key); }

                // The expense is tied to the definition's id as found in the library, paired with
                // the identity supplied for that key.
                expenses[index] = Model.TravelExpense.Factory.Create(template.Id, kvp.Value);
                index++;
            }

            return expenses;
        }
    }
}
