/*
 * Domain event for TravelExpenseDefinition items deleted together, carrying the EntityId of the
 * proposal they belonged to.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelExpenseLibraryDeleted : DomainEvent
    {
        public TravelExpenseLibraryDeleted(IEnumerable<TravelExpenseDefinition> deletedExpenses, EntityId proposal)
        {
            DeletedExpenses = deletedExpenses;
            Proposal = proposal;
        }
        /// <summary>
        /// The sequence is stored as given rather than copied, so a lazy source runs again on each
        /// enumeration and any later change to its backing collection shows here.
        /// </summary>
        public IEnumerable<TravelExpenseDefinition> DeletedExpenses { get; private set; }
        public EntityId Proposal { get; private set; }
    }
}
