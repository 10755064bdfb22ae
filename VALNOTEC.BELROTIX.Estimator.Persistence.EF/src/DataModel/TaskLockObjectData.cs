/*
 * Link row tying one entity lock, by LockId, to the task given by SourceId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class TaskLockObjectData
    {
        public Guid LockId { get; set; }
        public Guid SourceId { get; set; }
        public EntityLockData LockData { get; set; }
        public TaskData TaskData { get; set; }
    }
}
