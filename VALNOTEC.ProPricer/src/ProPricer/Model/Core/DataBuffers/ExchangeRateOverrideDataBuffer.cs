/*
 * Holds an exchange rate override: an optional default rate, null when unset, and an
 * ExchangeRateBuffer of rates that each clone replaces with Rates.Clone().
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ExchangeRateOverrideDataBuffer: BODataBuffer
	{
		#region Fields

		internal double? DefaultRate;

		internal ExchangeRateBuffer Rates = new ExchangeRateBuffer(0);

		#endregion

		#region Construction

		private ExchangeRateOverrideDataBuffer() {}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			Rates = Rates.Clone();
		}

		#endregion
	}
}
