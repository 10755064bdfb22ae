/*
 * Holds an optional start and end date. It converts to and from TimePeriod and writes the two
 * dates in order; callers use it inline inside other data units.
 */
#region Using directives
using System;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	internal struct PeriodData
	{
		[DataColumnName("StartDate")]
		internal DateTime? Start;
		[DataColumnName("EndDate")]
		internal DateTime? End;

		internal void SetContent( TimePeriod period )
		{
			Start = period.Start;
			End = period.End;
		}

		/// <summary>
		/// The unit is not stored here, so the caller must pass the timescale that gives the dates
		/// their meaning.
		/// </summary>
		internal TimePeriod GetContent( TimeUnit unit )
		{
			return new TimePeriod(unit, Start, End);
		}

		internal void WriteContent( DataUnitWriter writer )
		{
			writer.Write(this.Start);
			writer.Write(this.End);
		}

		internal void ReadContent( DataUnitReader reader )
		{
			reader.Read(out this.Start);
			reader.Read(out this.End);
		}
	}
}
