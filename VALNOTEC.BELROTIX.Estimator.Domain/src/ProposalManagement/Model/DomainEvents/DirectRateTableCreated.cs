/*
 * Domain event for a created DirectRateTable. It stores the table reference unchecked behind a
 * private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DirectRateTableCreated : DomainEvent
    {
        public DirectRateTableCreated(DirectRateTable table)
        {
            Table = table;
        }
        public DirectRateTable Table { get; private set; }
    }
}
