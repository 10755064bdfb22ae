/*
 * Holds a cost attached to a material: name, resource identity, amount, flag set and learning
 * curve data. The resource identity buffer is initialized, clone-initialized and disposed together
 * with the buffer itself.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="MaterialAssociatedCost" />
	/// business object.
	/// </summary>
	public sealed class MaterialAssociatedCostDataBuffer : BODataBuffer
	{
		#region instance fields

		internal string Name;
		internal ResourceIdentityBuffer Resource;
		internal double Amount;
		internal MaterialAssociatedCostFlag Flags;
		internal LearningCurveDefinitionData LearningCurve;

		#endregion

		#region instance methods (internal)

		/// <summary>
		/// Sets every bit in flags when value is true and clears them when it is false, leaving all
		/// other bits alone. For example, Flags A|B with SetFlags(B, false) becomes A.
		/// </summary>
		internal void SetFlags(MaterialAssociatedCostFlag flags, bool value)
		{
			if (value)
				this.Flags |= flags;
			else
				this.Flags &= ~flags;
		}

		#endregion

		#region Constructors, Finalizer

		private MaterialAssociatedCostDataBuffer() { }

		#endregion

		#region instance methods (internal)

		internal override void Initialize(Model.General.BusinessObject owner)
		{
			base.Initialize(owner);
			this.Resource.Initialize(this);
		}

		#endregion

		#region instance methods (protected)

		protected override void InitializeClone()
		{
			base.InitializeClone();
			this.Resource.InitializeClone(this);
		}

		#endregion

		#region instance methods (Dispose pattern)

		/// <summary>
		/// Releases the resource identity before the base, the reverse of the order used in
		/// Initialize.
		/// </summary>
		internal override void Dispose()
		{
			this.Resource.Dispose();
			base.Dispose();
		}

		#endregion
	}
}
