/*
 * Marks a composite rate table; it adds nothing to its base class.
 */
#region Using directives
using System;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class CompositeRateTableData : DerivedResourceRateTableData
	{
		internal CompositeRateTableData()
			: base() { }
	}
}
