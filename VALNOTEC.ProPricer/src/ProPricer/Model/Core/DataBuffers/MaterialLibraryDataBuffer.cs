/*
 * Holds a material library's data, which here is only an escalation rate table reference written
 * through SetReferenceField.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

using Model = VALNOTEC.ProPricer.Model;
using Data = VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="MaterialLibrary" />
	/// business object.
	/// </summary>
	public sealed class MaterialLibraryDataBuffer : BODataBuffer
	{
		#region fields

		private EscalationRateTable escalationRateTable;

		#endregion

		#region Constructors, Finalizer

		/// <summary>
		/// The private constructor keeps other code from creating instances with new.
		/// </summary>
		private MaterialLibraryDataBuffer() { }

		#endregion

		#region Properties

		internal EscalationRateTable EscalationRateTable
		{
			get { return this.escalationRateTable; }
			set { this.SetReferenceField(ref this.escalationRateTable, value); }
		}

		#endregion

	}
}
