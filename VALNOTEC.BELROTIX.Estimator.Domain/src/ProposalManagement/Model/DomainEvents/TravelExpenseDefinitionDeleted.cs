/*
 * Domain event for a deleted TravelExpenseDefinition. The constructor keeps the definition
 * reference as passed, null included, behind a private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelExpenseDefinitionDeleted : DomainEvent
    {
        public TravelExpenseDefinitionDeleted(TravelExpenseDefinition expenseDefinition)
        {
            TravelExpenseDefinition = expenseDefinition;
        }
        public TravelExpenseDefinition TravelExpenseDefinition { get; private set; }
    }
}
