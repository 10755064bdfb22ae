/*
 * Adds only AccessTags to the base entity data, exposed by reference through IAccessTagTargetData,
 * and adds no serialized content of its own.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
  [Serializable]
  public sealed class TravelData : StandardEntityData, IAccessTagTargetData
  {
    internal AccessTagDataContainer AccessTags;

    ref AccessTagDataContainer IAccessTagTargetData.AccessTags
    {
      get { return ref AccessTags; }
    }

    internal TravelData()
    {
    }
  }
}
