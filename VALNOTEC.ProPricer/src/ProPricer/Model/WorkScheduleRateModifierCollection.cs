/*
 * Holds the rate modifiers of one table element and finds them by algorithm element position with
 * a linear scan. Clearing first runs EnsureCanDelete on every item, so a single modifier still in
 * use stops the clear before base.ClearCore removes anything.
 */
using VALNOTEC.ProPricer.Model.Core;
namespace VALNOTEC.ProPricer.Model
{
	using VALNOTEC.Core.Collections;
	using static VALNOTEC.ProPricer.Data.Core.DTO.WorkScheduleTableElementData;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;

	public sealed class WorkScheduleRateModifierCollection : ChildEntity<WorkScheduleTableElement, WorkScheduleRateModifierCollection,
		WorkScheduleRateModifier, RateModifier, RateModifierDataBuffer, BOEditContext<RateModifierDataBuffer>>.BMCollection
	{
		private WorkScheduleRateModifierCollection()
		{
		}

		public WorkScheduleRateModifier Find(int? rateModifier)
		{
			// The public lookup opens an accessible scope; internal callers use FindCore directly.
			using (OpenAccessibleScope())
			{
				return this.FindCore((short?)rateModifier);
			}
		}

		internal WorkScheduleRateModifier FindCore(int? algoElementPosition, WorkScheduleRateModifier exclude = null)
		{
			// A null position matches nothing, including modifiers that have no position yet.
			if (algoElementPosition == null)
				return null;

			foreach (var rateModifier in this.items)
			{
				if (rateModifier.DataBuffer.AlgoElementPosition == algoElementPosition && rateModifier != exclude)
					return rateModifier;
			}

			return null;
		}

		protected override void ClearCore()
		{
			foreach (var rateModifier in this.items)
			{
				rateModifier.EnsureCanDelete();
			}

			base.ClearCore();
		}
	}
}
