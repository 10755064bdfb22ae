/*
 * Defines the state every rate table buffer shares, plus a rate period made of an optional base
 * date and an extension, a per-period rate map with a default, and the content of one rate
 * escalation. Periods and escalations are copied to and from their data transfer forms. The base
 * date becomes a time frame in the table's timescale and is turned back into a DateTime.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using System;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public abstract class RateTableDataBuffer : BOStandardDataBuffer, IFolderItemDataBuffer,
		IAccessTagTargetDataBuffer
	{
		public Folder ParentFolder { get; set; }
		internal TimeUnit Timescale;
		internal AccessTagSet AccessTagSet;

		ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet => ref AccessTagSet;

		internal RateTableDataBuffer() { }

		/// <summary>
		/// Equal when the standard buffer checks pass and both share the same Master flag; only
		/// master buffers also compare timescale and parent folder.
		/// </summary>
		internal static bool Equals(RateTableDataBuffer x, RateTableDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y)
				&& x.GetDataFlags(CoreDataFlags.Master) == y.GetDataFlags(CoreDataFlags.Master)
				&& (!x.GetDataFlags(CoreDataFlags.Master)
					|| x.Timescale == y.Timescale
						&& x.ParentFolder == y.ParentFolder);
		}
	}

	public struct RatePeriodDataBuffer
	{
		internal TimeFrame? BaseDate;
		internal short Extend;

		internal void UpdateContent(RatePeriodData source, TimeUnit timescale)
		{
			BaseDate = source.BaseDate.ToTimeFrame(timescale);
			Extend = source.Extend;
		}

		internal void PushContent(ref RatePeriodData target)
		{
			// Requires a base date, because Value on an empty nullable throws
			// InvalidOperationException.
			target.BaseDate = (DateTime)BaseDate.Value;
			target.Extend = Extend;
		}

		/// <summary>
		/// The rate holds from the base date through Extend further periods; without a base date
		/// it holds for every period. The period must be in the timescale of the base date.
		/// </summary>
		internal bool Defines(TimeFrame period)
		{
			// Example: a base date at period 10 with Extend 2 covers periods 10, 11 and 12, while
			// period 13 falls outside.
			return !BaseDate.HasValue || (period.CompareTo(BaseDate.Value) >= 0 && period.CompareTo(BaseDate.Value + Extend) <= 0);
		}
	}

	struct StandardRateDefinitionDataBuffer
	{
		internal MapBuffer<TimeFrame, double?> DiscreteRates;
		internal double? DefaultRate;

		internal StandardRateDefinitionDataBuffer(int capacity) : this()
		{
			DiscreteRates = new MapBuffer<TimeFrame, double?>(capacity);
		}

		/// <summary>
		/// The map is copied through its Clone, and the default rate is copied by value.
		/// </summary>
		internal StandardRateDefinitionDataBuffer Clone()
		{
			return new StandardRateDefinitionDataBuffer
			{
				DiscreteRates = DiscreteRates.Clone(),
				DefaultRate = DefaultRate
			};
		}
	}

    public sealed class RateEscalationDataBuffer : BODataBuffer
	{
		internal RatePeriodDataBuffer Period;
		internal double? BaseRate;
		internal double Factor;
		internal short Step;

		private RateEscalationDataBuffer() { }

		internal void InitializeNew()
		{
			// A new escalation starts with a step of 12, while the other fields keep their type
			// defaults, so Factor is 0 and BaseRate is null.
			Step = 12;
		}

		internal void UpdateContent(ref RateEscalationData source, TimeUnit timeScale)
		{
			Period.UpdateContent(source.Period, timeScale);
			BaseRate = source.BaseRate;
			Factor = source.Factor;
			Step = source.Step;
		}

		internal void PushContent(ref RateEscalationData target)
		{
			Period.PushContent(ref target.Period);
			target.BaseRate = BaseRate;
			target.Factor = Factor;
			target.Step = Step;
		}

		internal static bool DataEquals(RateEscalationDataBuffer x, RateEscalationDataBuffer y)
		{
			// Period is a struct without its own Equals, so its base date and extension are
			// compared field by field.
			return x.Period.Equals(y.Period)
				&& x.BaseRate == y.BaseRate
				&& x.Factor == y.Factor
				&& x.Step == y.Step;
		}
	}
}
