/*
 * Holds the data of an exchange rate table: the inherited rate table fields, a base currency
 * reference and a separately kept original name string.
 */
using System.Diagnostics;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying an <see cref="ExchangeRateTable" />
	/// business object.
	/// </summary>
	public sealed class ExchangeRateTableDataBuffer : RateTableDataBuffer
	{
		#region instance fields

		#region Reference fields

		private Currency baseCurrency;

		#endregion

		internal string OriginalName;

		#endregion

		#region Properties

		/// <summary>
		/// Writes pass through SetReferenceField rather than setting baseCurrency directly.
		/// </summary>
		internal Currency BaseCurrency
		{
			[DebuggerStepThrough]
			get { return this.baseCurrency; }
			[DebuggerStepThrough]
			set { this.SetReferenceField(ref this.baseCurrency, value); }
		}

		#endregion

		#region Constructors, Finalizer

		private ExchangeRateTableDataBuffer() { }

		#endregion
	}
}
