/*
 * Holds one resource's base rate card entry: the resource, an optional burden pool, a weight, an
 * optional direct rate and burden values. No flags are tested, so every field is written and read
 * after the base content in one fixed order. A new field must go at the same position in both
 * methods.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class RateCardPeriodBaseData : CoreEntityData
	{
		internal EntityId ResourceId;

		internal EntityId? BurdenPoolId;

		internal double Weight;

		internal double? DirectRate;

		internal DataContainer<BurdenValueData> BurdenValues;

		internal RateCardPeriodBaseData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write(this.ResourceId);
			writer.Write(this.BurdenPoolId);
			writer.Write(this.Weight);
			writer.Write(this.DirectRate);
			writer.Write(this.BurdenValues);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			reader.Read(out this.ResourceId);
			reader.Read(out this.BurdenPoolId);
			reader.Read(out this.Weight);
			reader.Read(out this.DirectRate);
			reader.Read(out this.BurdenValues);
		}
	}
}
