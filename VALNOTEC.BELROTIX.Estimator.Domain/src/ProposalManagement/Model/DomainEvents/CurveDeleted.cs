/*
 * Domain event for a deleted Curve. It keeps the reference it was given, so handlers see that same
 * object.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CurveDeleted : DomainEvent
    {
        public CurveDeleted(Curve curve)
        {
            Curve = curve;
        }
        public Curve Curve { get; private set; }
    }
}
