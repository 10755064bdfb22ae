/*
 * Domain event for a resolved Curve. It stores the given curve reference, and only the class
 * itself can reassign it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CurveResolved : DomainEvent
    {
        public CurveResolved(Curve curve)
        {
            Curve = curve;
        }
        public Curve Curve { get; private set; }
    }
}
