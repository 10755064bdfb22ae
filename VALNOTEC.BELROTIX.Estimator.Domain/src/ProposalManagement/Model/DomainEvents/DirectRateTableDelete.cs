/*
 * Domain event for a deleted DirectRateTable. It holds the table reference passed to the
 * constructor, without validation.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DirectRateTableDelete : DomainEvent
    {
        public DirectRateTableDelete(DirectRateTable table)
        {
            Table = table;
        }
        public DirectRateTable Table { get; private set; }
    }
}
