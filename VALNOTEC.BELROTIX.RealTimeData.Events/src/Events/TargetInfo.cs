/*
 * Identifies one deleted item by id inside a DeleteBatchInfo's DeletedItems.
 */
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Events
{
    public class TargetInfo
    {
        public TargetInfo(Guid targetId)
        {
            TargetId = targetId;
        }

        public Guid TargetId { get; set; }
    }
}
