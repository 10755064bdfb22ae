/*
 * Resource class entity data adding an access tag container, which IAccessTagTargetData returns by
 * reference so updates reach the field itself.
 */
using System;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data.Core.DTO {
    [Serializable]
    public sealed class ResourceClassData : StandardEntityData, IAccessTagTargetData {
        internal AccessTagDataContainer AccessTags;

        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;

        internal ResourceClassData() { }
    }
}
