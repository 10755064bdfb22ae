/*
 * Link row tying one entity lock, by LockId, to the resource alias given by SourceId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ResourceAliasLockObjectData
    {
        public Guid LockId { get; set; }
        public Guid SourceId { get; set; }
        public EntityLockData LockData { get; set; }
        public ResourceAliasData ResourceAliasData { get; set; }
    }
}
