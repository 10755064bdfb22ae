/*
 * Result for one aggregate after an edit has begun: the AggregateRoot involved and whether the
 * step succeeded.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    public interface IBeginEditResult
    {
        AggregateRoot Target { get; }
        bool Succeeded { get; }
    }
}
