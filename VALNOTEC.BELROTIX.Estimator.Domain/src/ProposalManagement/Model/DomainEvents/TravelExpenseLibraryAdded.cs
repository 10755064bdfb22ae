/*
 * Domain event for TravelExpenseDefinition items added together, carrying the EntityId of the
 * proposal they belong to.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelExpenseLibraryAdded : DomainEvent
    {
        public TravelExpenseLibraryAdded(IEnumerable<TravelExpenseDefinition> addedExpenses, EntityId proposal)
        {
            AddedExpenses = addedExpenses;
            Proposal = proposal;
        }
        /// <summary>
        /// This is the sequence passed in, not a copy, so a lazy source is enumerated afresh on
        /// each read and reflects later changes to a backing collection.
        /// </summary>
        public IEnumerable<TravelExpenseDefinition> AddedExpenses { get; private set; }
        public EntityId Proposal { get; private set; }
    }
}
