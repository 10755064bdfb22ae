/*
 * Domain event for a synced DirectRateTable. It carries only the table reference, which the
 * constructor stores unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DirectRateTableSynced : DomainEvent
    {
        public DirectRateTableSynced(DirectRateTable table)
        {
            Table = table;
        }
        public DirectRateTable Table { get; private set; }
    }
}
