/*
 * Gives standard entity data an access tag container, reachable by reference through
 * IAccessTagTargetData. It adds no serialized fields.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ResourceSetData : StandardEntityData, IAccessTagTargetData
    {
        #region Init

        internal ResourceSetData()
        {
        }

        #endregion

        internal AccessTagDataContainer AccessTags;
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref this.AccessTags;
    }
}
