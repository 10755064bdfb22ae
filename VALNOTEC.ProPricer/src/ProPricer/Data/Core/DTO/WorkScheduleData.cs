/*
 * A work schedule adds only access tags, exposed by reference. All streamed content comes from the
 * base.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class WorkScheduleData : StandardEntityData, IAccessTagTargetData
    {
        internal AccessTagDataContainer AccessTags;
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;

        internal WorkScheduleData() { }
    }
}
