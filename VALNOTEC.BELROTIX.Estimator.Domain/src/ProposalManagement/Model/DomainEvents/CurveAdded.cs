/*
 * Domain event for an added Curve. The given reference, even null, is stored behind a private
 * setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CurveAdded : DomainEvent
    {
        public CurveAdded(Curve curve)
        {
            Curve = curve;
        }
        public Curve Curve { get; private set; }
    }
}
