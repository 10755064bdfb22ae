/*
 * Holds a factor's access tags and exposes that field by reference through IAccessTagTargetData.
 * It adds no serialized content of its own.
 */
using VALNOTEC.ProPricer.Data.Core;
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class FactorData : StandardEntityData, IAccessTagTargetData
	{
		internal AccessTagDataContainer AccessTags;

		ref AccessTagDataContainer IAccessTagTargetData.AccessTags
		{
			get
			{
				return ref this.AccessTags;
			}
		}

		internal FactorData()
		{
		}
	}
}
