/*
 * Adds an access tag container to standard entity data and exposes it by reference through
 * IAccessTagTargetData. It declares no serialization of its own.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ResourceGroupData : StandardEntityData, IAccessTagTargetData
    {
        #region Init

        internal ResourceGroupData()
        {
        }

        #endregion

        internal AccessTagDataContainer AccessTags;
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref this.AccessTags;
    }
}
