/*
 * Holds one rate card period: an optional direct rate plus burden rates and burden costs keyed by
 * integer.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class RateCardPeriodDataBuffer : BODataBuffer
	{
		#region Fields

		internal double? DirectRate;
		internal MapBuffer<int, double> BurdenRates = new MapBuffer<int, double>(0);
		internal MapBuffer<int, double> BurdenCosts = new MapBuffer<int, double>(0);

		#endregion

		#region Constructor

		private RateCardPeriodDataBuffer()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies both maps so the clone's rates can change without touching the original.
		/// </summary>
		protected override void InitializeClone()
		{
			base.InitializeClone();

			BurdenRates = BurdenRates.Clone();
			BurdenCosts = BurdenCosts.Clone();
		}

		#endregion
	}
}
