/*
 * Holds one factor rate: a factor reference, a timescale, an optional effective date, and rates
 * keyed by time frame in a map buffer that starts empty.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="FactorRate" />
	/// business object.
	/// </summary>
	public sealed class FactorRateTableElementDataBuffer : BODataBuffer
	{
		#region instance fields

		#region Reference fields

		private Factor factor;

		#endregion

		internal TimeUnit Timescale;
		internal TimeFrame? EffectiveDate;
		internal MapBuffer<TimeFrame, double> Rates = new MapBuffer<TimeFrame, double>(0);

		#endregion

		#region Properties

		internal Factor Factor
		{
			get { return this.factor; }
			set { this.SetReferenceField(ref this.factor, value); }
		}

		#endregion

		#region Constructors, Finalizer

		private FactorRateTableElementDataBuffer() { }

		#endregion

		#region instance methods (protected)

		/// <summary>
		/// Replaces Rates with its Clone after the base clone step, so the cloned buffer does not
		/// keep using the map it started with.
		/// </summary>
		protected override void InitializeClone()
		{
			base.InitializeClone();
			this.Rates = this.Rates.Clone();
		}

		#endregion
	}
}
