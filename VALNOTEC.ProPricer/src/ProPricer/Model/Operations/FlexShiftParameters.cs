/*
 * Settings for a flex shift: start and end date offsets fixed at construction, plus a curve, task
 * and resource filters, a per-task preprocessing predicate, and callbacks for the start, each
 * processed task, actuals and FY factor removal, and the commit.
 */
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using System;

namespace VALNOTEC.ProPricer.Model.Operations
{
	public class FlexShiftParameters
	{
		public bool KeepOriginalDistribution;
		public Curve Curve;
		public Func<Task, bool> TaskFilter;
		public Func<IResourceAssignment, bool> ResourceFilter;
		public Action OnStart;
		public Func<Task, bool> PreprocessTask;
		public Action OnTaskProcessed;
		public Action OnRemoveActuals;
		public Action OnRemoveFYFactors;
		public Action OnCommit;

		private int startDateOffset;
		private int endDateOffset;

		/// <summary>
		/// The offsets can be set only here, and the two properties below expose them read-only.
		/// </summary>
		public FlexShiftParameters(int startDateOffset, int endDateOffset)
		{
			this.startDateOffset = startDateOffset;
			this.endDateOffset = endDateOffset;
		}

		public int StartDateOffset
		{
			get
			{
				return startDateOffset;
			}
		}

		public int EndDateOffset
		{
			get
			{
				return endDateOffset;
			}
		}
	}
}
