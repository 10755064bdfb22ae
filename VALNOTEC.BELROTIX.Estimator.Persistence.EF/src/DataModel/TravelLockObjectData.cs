/*
 * Link row tying one entity lock, by LockId, to the travel given by SourceId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class TravelLockObjectData
    {
        public Guid LockId { get; set; }
        public Guid SourceId { get; set; }
        public EntityLockData LockData { get; set; }
        public TravelData TravelData { get; set; }
    }
}
