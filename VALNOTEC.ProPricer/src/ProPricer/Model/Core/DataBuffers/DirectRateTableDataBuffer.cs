/*
 * Holds the data of a direct rate table by adding a band rate table reference to the inherited
 * base resource rate table fields.
 */
using System.Diagnostics;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="DirectRateTable" />
	/// business object.
	/// </summary>
	public sealed class DirectRateTableDataBuffer : BaseResourceRateTableDataBuffer
	{
		#region instance fields

		#region Reference fields

		private BandRateTable bandRateTable;

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Setting goes through SetReferenceField rather than writing the field directly. Both
		/// accessors are hidden from step-through debugging.
		/// </summary>
		internal BandRateTable BandRateTable
		{
			[DebuggerStepThrough]
			get { return this.bandRateTable; }
			[DebuggerStepThrough]
			set { this.SetReferenceField(ref this.bandRateTable, value); }
		}

		#endregion

		#region Constructors, Finalizer

		private DirectRateTableDataBuffer() { }

		#endregion
	}
}
