/*
 * Domain event raised when a travel rate table is assigned, carrying that table in a single
 * constructor-set property.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelRateTableAssigned : DomainEvent
    {
        public TravelRateTableAssigned(TravelRateTable table)
        {
            this.Table = table;
        }

        public TravelRateTable Table { get; private set; }
    }
}
