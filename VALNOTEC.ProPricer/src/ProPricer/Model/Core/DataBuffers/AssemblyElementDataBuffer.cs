/*
 * Holds the raw field values of an assembly element: a quantity, three optional quantities that
 * may be left unset, and a material reference.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying an <see cref="AssemblyElement" />
	/// business object.
	/// </summary>
	public sealed class AssemblyElementDataBuffer : BODataBuffer
	{
		#region instance fields

		#region Reference fields

		private General.IMaterial material;

		#endregion

		internal double Quantity;
		internal double? InventoryQty;
		internal double? MfgYieldFactor;
		internal double? DestructiveEvalQty;

		#endregion

		#region instance properties (internal)

		/// <summary>
		/// Writes go through SetReferenceField instead of plain assignment to the material field.
		/// </summary>
		internal General.IMaterial Material
		{
			get { return this.material; }
			set { this.SetReferenceField(ref this.material, value); }
		}

		#endregion

		#region Constructors, Finalizer

		private AssemblyElementDataBuffer() { }

		#endregion
	}
}
