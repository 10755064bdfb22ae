/*
 * Rate band entity data adding an access tag container, exposed by reference through
 * IAccessTagTargetData for in-place updates.
 */
using System;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data.Core.DTO {
    [Serializable]
    public sealed class RateBandData : StandardEntityData, IAccessTagTargetData {
        internal AccessTagDataContainer AccessTags;

        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;

        internal RateBandData() { }
    }
}
