/*
 * Domain event carrying newly created proposal general info, stored as given without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalGeneralInfoCreated : DomainEvent
    {
        public ProposalGeneralInfoCreated(ProposalGeneralInfo generalInfo)
        {
            this.GeneralInfo = generalInfo;
        }

        public ProposalGeneralInfo GeneralInfo { get; private set; }
    }
}
