using System;

namespace VALNOTEC.BelroTix.Data.Core.DTO
{
	/// <summary>
	/// Adds no fields; everything comes from RateTableData.
	/// </summary>
	[Serializable]
	public sealed class EscalationRateTableData : RateTableData
	{
		internal EscalationRateTableData()
		{
		}
	}
}
