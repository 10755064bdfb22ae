/*
 * Holds a burden pool with access tags; it declares no WriteContent or ReadContent, so its
 * serialization is inherited unchanged.
 */
#region Using directives
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class BurdenPoolData : StandardEntityData, IAccessTagTargetData
	{
		internal AccessTagDataContainer AccessTags;
		ref AccessTagDataContainer IAccessTagTargetData.AccessTags { get { return ref this.AccessTags; } }

		internal BurdenPoolData()
			: base() { }
	}
}
