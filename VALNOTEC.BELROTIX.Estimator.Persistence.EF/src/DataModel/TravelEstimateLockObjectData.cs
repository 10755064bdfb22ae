/*
 * Link row tying one entity lock, by LockId, to the travel estimate given by SourceId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class TravelEstimateLockObjectData
    {
        public Guid LockId { get; set; }
        public Guid SourceId { get; set; }
        public EntityLockData LockData { get; set; }
        public TravelEstimateData TravelEstimateData { get; set; }
    }
}
