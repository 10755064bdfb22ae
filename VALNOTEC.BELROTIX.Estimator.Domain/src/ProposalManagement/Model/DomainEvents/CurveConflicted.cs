/*
 * Domain event for a conflicted Curve. It holds the curve reference passed in and does no
 * validation on construction.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CurveConflicted : DomainEvent
    {
        public CurveConflicted(Curve curve)
        {
            Curve = curve;
        }
        public Curve Curve { get; private set; }
    }
}
