namespace VALNOTEC.ProPricer.Model {
	using System.Collections.Generic;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Model.General;

	public sealed partial class RateEscalationCollection {
		/// <summary>
		/// The escalation with this base date, or null.
		/// </summary>
		internal RateEscalation FindInternal(TimeFrame baseDate) {
			foreach(var item in Items(true)) {
				if(((IRateEscalationCore)item).BaseDate == baseDate)
					return item;
			}
			return null;
		}
	}

	internal static partial class RateEscalationCalcHelper {
		/// <summary>
		/// The escalation in effect for the period: the one with the latest base date at or before
		/// it (an escalation keeps escalating until a later one starts), else one without a base
		/// date. offset is the number of periods from that base date to the period (0 without a
		/// base date). The excluded escalation is never chosen. False when none is in effect.
		/// </summary>
		public static bool FindDefiningEscalation(IEnumerable<IRateEscalationCore> escalations, TimeFrame period, IRateEscalationCore exclude,
			out IRateEscalationCore source, out int offset) {
			source = null;
			IRateEscalationCore undated = null;
			foreach(var item in escalations) {
				if(item == exclude)
					continue;
				if(!item.BaseDate.HasValue) {
					undated = undated ?? item;
					continue;
				}
				var baseDate = item.BaseDate.Value;
				if(baseDate.CompareTo(period) <= 0 && (source == null || source.BaseDate.Value.CompareTo(baseDate) < 0))
					source = item;
			}
			if(source != null) {
				offset = source.BaseDate.Value.OffsetOf(period);
				return true;
			}
			source = undated;
			offset = 0;
			return source != null;
		}
	}
}
