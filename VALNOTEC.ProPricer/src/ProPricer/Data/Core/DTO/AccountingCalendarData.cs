/*
 * Holds an accounting calendar: a timescale plus a list of dated periods, each with an hours
 * figure, and access tags. WriteContent and ReadContent handle the same fields in the same order.
 * Each section is gated by the same data flag on both sides, so a reader only consumes what the
 * writer emitted.
 */
#region Using directives
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class AccountingCalendarData : StandardEntityData, IAccessTagTargetData
	{
		[Serializable]
		internal struct Period : IDataUnit
		{
			[DataColumnName("Period")]
			internal DateTime Date;
			internal double Hours;

			internal Period( DateTime date, double hours )
			{
				Date = date;
				Hours = hours;
			}

			/// <summary>
			/// Date goes first and Hours second, and ReadContent must read them in this order.
			/// </summary>
			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				writer.Write(Date);
				writer.Write(Hours);
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read(out Date);
				reader.Read(out Hours);
			}
		}

		/// <summary>
		/// Written and read only under the Master flag, so a fresh instance read without Master
		/// keeps Month.
		/// </summary>
		internal TimeUnit Timescale = TimeUnit.Month;
		[DataFlags(CoreDataFlags.Detail)]
		internal DataContainer<Period> Periods;

		internal AccessTagDataContainer AccessTags;
		ref AccessTagDataContainer IAccessTagTargetData.AccessTags { get { return ref this.AccessTags; } }

		internal AccountingCalendarData()
			: base() { }

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent(writer);
			// The base fields come first, then Master and then Detail, matching ReadContent step
			// for step.
			if(GetDataFlags(CoreDataFlags.Master))
			{
				DataUnitSerializer.Write(writer, Timescale);
			}
			if(GetDataFlags(CoreDataFlags.Detail))
			{
				writer.Write(Periods);
			}
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(reader);
			if(GetDataFlags(CoreDataFlags.Master))
			{
				DataUnitSerializer.Read(reader, out Timescale);
			}
			if(GetDataFlags(CoreDataFlags.Detail))
			{
				reader.Read(out Periods);
			}
		}
	}
}
