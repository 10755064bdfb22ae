/*
 * Domain event for a replaced DirectRateTable. It pairs the table now in place with the Previous
 * one, so handlers can compare the two.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DirectRateTableReplaced : DomainEvent
    {
        public DirectRateTableReplaced(DirectRateTable table, DirectRateTable previous)
        {
            Table = table;
            Previous = previous;
        }
        public DirectRateTable Table { get; private set; }
        public DirectRateTable Previous { get; private set; }
    }
}
