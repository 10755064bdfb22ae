/*
 * Holds an accounting calendar's state: its time unit, access tag set and a map of hour values
 * keyed by time frame. When cloned, the base step runs first and then the hours map is replaced
 * with its own clone.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class AccountingCalendarDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer
	{
		internal TimeUnit Timescale;
		internal AccessTagSet AccessTagSet;

		ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet => ref AccessTagSet;

		internal MapBuffer<TimeFrame, double> Hours = new MapBuffer<TimeFrame, double>(0);

		private AccountingCalendarDataBuffer() { }

		protected override void InitializeClone()
		{
			base.InitializeClone();
			Hours = Hours.Clone();
		}
	}
}
