/*
 * Domain event for an added TravelExpenseDefinition. It stores the given definition reference
 * without validation, and only the class itself can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelExpenseDefinitionAdded : DomainEvent
    {
        public TravelExpenseDefinitionAdded(TravelExpenseDefinition expenseDefinition)
        {
            TravelExpenseDefinition = expenseDefinition;
        }
        public TravelExpenseDefinition TravelExpenseDefinition { get; private set; }
    }
}
