using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="FactorRateTable" />
	/// business object.
	/// </summary>
	public sealed class FactorRateTableDataBuffer : RateTableDataBuffer
	{
		#region Constructors, Finalizer

		/// <summary>
		/// Adds no data beyond RateTableDataBuffer.
		/// </summary>
		private FactorRateTableDataBuffer() { }

		#endregion
	}
}
