/*
 * Domain event carrying the general info produced by a copy, stored without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalGeneralInfoCopied : DomainEvent
    {
        public ProposalGeneralInfoCopied(ProposalGeneralInfo generalInfo) 
        {
            this.GeneralInfo = generalInfo;
        }

        public ProposalGeneralInfo GeneralInfo { get; private set; }
    }
}
