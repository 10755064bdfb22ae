/*
 * Link row tying one entity lock, by LockId, to the breakdown-structure node given by SourceId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class PBSLockObjectData
    {
        public Guid LockId { get; set; }
        public Guid SourceId { get; set; }
        public EntityLockData LockData { get; set; }
        public ProposalBreakdownStructureData PBSData { get; set; }
    }
}
