/*
 * Domain event for an updated TravelExpenseDefinition. It holds the definition reference it was
 * given, with no checks, behind a private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelExpenseDefinitionUpdated : DomainEvent
    {
        public TravelExpenseDefinitionUpdated(TravelExpenseDefinition expenseDefinition)
        {
            TravelExpenseDefinition = expenseDefinition;
        }
        public TravelExpenseDefinition TravelExpenseDefinition { get; private set; }
    }
}
