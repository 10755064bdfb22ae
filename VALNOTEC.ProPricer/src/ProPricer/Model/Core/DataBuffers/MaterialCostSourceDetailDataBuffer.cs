using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="MaterialCostSourceDetail" />
	/// business object.
	/// </summary>
	public sealed class MaterialCostSourceDetailDataBuffer : BODataBuffer
	{
		#region instance fields

		/// <summary>
		/// Quantity range bounds; either may be null.
		/// </summary>
		internal double? FromQty;
		internal bool Override;
		internal double? ToQty;
		internal double UnitCost;
		internal string Comments;

		#endregion

		#region Constructors, Finalizer

		private MaterialCostSourceDetailDataBuffer() { }

		#endregion

	}
}
