/*
 * Domain event for an updated Curve. It holds the reference passed in, without any null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CurveUpdated : DomainEvent
    {
        public CurveUpdated(Curve curve)
        {
            Curve = curve;
        }
        public Curve Curve { get; private set; }
    }
}
