/*
 * Abstract base for system event payloads; it overrides IsInternal to return true for every
 * subclass.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public abstract class SystemData : EventData
    {   
        public override bool IsInternal => true;
    }
}
