using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class RateEscalationOverrideCollection
	{
		/// <summary>
		/// The escalation with this base date, or null.
		/// </summary>
		internal RateEscalationOverride FindInternal(TimeFrame baseDate)
		{
			foreach (var item in Items(true))
			{
				if (((IRateEscalationCore)item).BaseDate == baseDate)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Whether an escalation covering the period is being edited.
		/// </summary>
		internal bool IsPeriodInEditMode(TimeFrame period)
		{
			return RateEscalationCollection.IsPeriodInEditMode(Items(true), period);
		}
	}

	public sealed partial class RateEscalationCollection
	{
		/// <summary>
		/// Whether an escalation covering the period (from its base date for Extend periods) is
		/// being edited.
		/// </summary>
		internal bool IsPeriodInEditMode(TimeFrame period)
		{
			return IsPeriodInEditMode(Items(true), period);
		}

		internal static bool IsPeriodInEditMode<T>(System.Collections.Generic.IEnumerable<T> items, TimeFrame period) where T : BusinessObject, IRateEscalationCore
		{
			foreach (var item in items)
			{
				var baseDate = item.BaseDate;
				if (item.IsEditing() && baseDate.HasValue && new TimePeriod(baseDate.Value, item.Extend).Includes(period))
					return true;
			}
			return false;
		}
	}
}
