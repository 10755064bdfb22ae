/*
 * Domain event carrying newly created proposal travel info, stored as given without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalTravelInfoCreated : DomainEvent
    {
        public ProposalTravelInfoCreated(ProposalTravelInfo travelInfo) {
            this.TravelInfo = travelInfo;
        }

        public ProposalTravelInfo TravelInfo { get; private set; }
    }
}
