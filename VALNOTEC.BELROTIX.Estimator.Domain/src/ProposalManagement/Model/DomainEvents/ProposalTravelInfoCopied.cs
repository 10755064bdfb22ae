/*
 * Domain event carrying the travel info produced by a copy, stored without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalTravelInfoCopied : DomainEvent
    {
        public ProposalTravelInfoCopied(ProposalTravelInfo travelInfo) {
            this.TravelInfo = travelInfo;
        }

        public ProposalTravelInfo TravelInfo { get; private set; }
    }
}
