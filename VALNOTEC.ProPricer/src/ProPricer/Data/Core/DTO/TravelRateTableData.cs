/*
 * Extends a rate table with travel settings: an original name, weekly and monthly rental car rate
 * switches with days per week and per month, a multi-quantity switch and a multi-currency switch.
 * The constructor starts Timescale at Undefined, the same value DefaultTimescale names. All seven
 * settings are serialized after the base content only when Master is set. Both methods share one
 * fixed order, so a new setting must be added at the same position in each.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	[DataDescriptorType(typeof(RateTableWithTimescaleDataDescriptor))]
	public sealed class TravelRateTableData : RateTableData
	{
		internal const TimeUnit DefaultTimescale = TimeUnit.Undefined;

		internal string OriginalName;

		internal bool EnableWeeklyRentalCarRate;

		/// <summary>
		/// Mapped to the EnableWeeklyRentalCarQty column even though the field name differs.
		/// </summary>
		[DataColumnName("EnableWeeklyRentalCarQty")]
		internal bool EnableMultiRentalCarQty;

		internal double DaysPerWeek;

		internal bool EnableMonthlyRentalCarRate;

		internal double DaysPerMonth;

		internal bool MultiCurrency;

		internal TravelRateTableData()
		{
			// Every new instance starts at Undefined; DefaultTimescale names that same value.
			base.Timescale = TimeUnit.Undefined;
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			// Without Master, none of the travel settings are written, and on read the fields keep
			// their previous values.
			if (this.dataFlags[CoreDataFlags.Master])
			{
				writer.Write(this.OriginalName);
				writer.Write(this.EnableWeeklyRentalCarRate);
				writer.Write(this.EnableMultiRentalCarQty);
				writer.Write(this.DaysPerWeek);
				writer.Write(this.EnableMonthlyRentalCarRate);
				writer.Write(this.DaysPerMonth);
				writer.Write(this.MultiCurrency);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			if (this.dataFlags[CoreDataFlags.Master])
			{
				reader.Read(out this.OriginalName);
				reader.Read(out this.EnableWeeklyRentalCarRate);
				reader.Read(out this.EnableMultiRentalCarQty);
				reader.Read(out this.DaysPerWeek);
				reader.Read(out this.EnableMonthlyRentalCarRate);
				reader.Read(out this.DaysPerMonth);
				reader.Read(out this.MultiCurrency);
			}
		}
	}
}
