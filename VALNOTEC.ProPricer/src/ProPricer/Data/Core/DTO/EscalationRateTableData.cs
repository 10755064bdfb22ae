/*
 * Declares a sealed, serializable rate table type that adds nothing to RateTableData except an
 * internal constructor.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class EscalationRateTableData : RateTableData
	{
		internal EscalationRateTableData()
		{
		}
	}
}
