/*
 * Holds the direct rate and burden values for one period date of a rate card. All three fields are
 * serialized after the base content without any flag test. ReadContent consumes them in exactly
 * the order WriteContent produces them.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class RateCardPeriodData : CoreEntityData
	{
		internal DateTime Period;

		internal double? DirectRate;

		internal DataContainer<BurdenValueData> BurdenValues;

		internal RateCardPeriodData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write(this.Period);
			writer.Write(this.DirectRate);
			writer.Write(this.BurdenValues);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			reader.Read(out this.Period);
			reader.Read(out this.DirectRate);
			reader.Read(out this.BurdenValues);
		}
	}
}
