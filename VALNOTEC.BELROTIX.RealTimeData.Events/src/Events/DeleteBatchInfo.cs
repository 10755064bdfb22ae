/*
 * Carries the targets of a batch deletion, which the push service turns into per-item delete
 * bodies.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.RealTimeData.Events
{
    public sealed class DeleteBatchInfo
    {
        public DeleteBatchInfo()
        {
            DeletedItems = new List<TargetInfo>();
        }

        public IEnumerable<TargetInfo> DeletedItems { get; set; }
    }
}
