using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="ScheduledRateTable" />
	/// business object.
	/// </summary>
	public sealed class ScheduledRateTableDataBuffer : RateTableDataBuffer
	{
		#region Constructors, Finalizer

		/// <summary>
		/// Adds no data beyond RateTableDataBuffer.
		/// </summary>
		private ScheduledRateTableDataBuffer() { }

		#endregion
	}
}
