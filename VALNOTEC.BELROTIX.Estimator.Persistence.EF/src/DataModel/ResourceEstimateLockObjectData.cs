using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    /// <summary>
    /// Link row tying one entity lock, by LockId, to the resource estimate given by SourceId.
    /// </summary>
    public class ResourceEstimateLockObjectData
    {
        public Guid LockId { get; set; }
        public Guid SourceId { get; set; }
        public EntityLockData LockData { get; set; }
        public ResourceEstimateData ResourceEstimateData { get; set; }
    }
}
