/*
 * Holds a scheduled rate's discount, an optional effective date and access tags. The tag set is
 * exposed by reference through IAccessTagTargetDataBuffer so callers can change it in place.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

using Model = VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="ScheduledRate" />
	/// business object.
	/// </summary>
	public sealed class ScheduledRateTableElementDataBuffer : BOStandardDataBuffer,
		VALNOTEC.ProPricer.Model.Core.DataBuffers.IAccessTagTargetDataBuffer
	{
		#region instance fields

		internal double Discount;
		public TimeFrame? EffectiveDate;
		internal AccessTagSet AccessTagSet;

		#endregion

		#region instance properties (internal)

		ref AccessTagSet VALNOTEC.ProPricer.Model.Core.DataBuffers.IAccessTagTargetDataBuffer.AccessTagSet
		{
			get { return ref this.AccessTagSet; }
		}

		#endregion

		#region Constructors, Finalizer

		/// <summary>
		/// Private, so instances cannot be made with new from other code.
		/// </summary>
		private ScheduledRateTableElementDataBuffer() { }

		#endregion
	}
}
