/*
 * Holds a resource assignment's name and comments, a sorted set of time frames for amount actuals
 * and a cost actual buffer, on top of the inherited assignment fields.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="ResourceAssignment" />
	/// business object.
	/// </summary>
	public sealed class ResourceAssignmentDataBuffer : ResourceAssignmentBaseDataBuffer
	{
		#region instance fields

		internal string Name;
		internal string Comments;
		internal SortedSetBuffer<TimeFrame> AmountActuals;
		internal CostActualBuffer CostActuals;

		#endregion

		#region Constructors, Finalizer

		private ResourceAssignmentDataBuffer() { }

		#endregion

		#region instance methods (internal)

		/// <summary>
		/// Both actual buffers are replaced with empty ones of capacity zero, so any values they
		/// held before Initialize are dropped.
		/// </summary>
		internal override void Initialize(Model.General.BusinessObject owner)
		{
			base.Initialize(owner);
			this.AmountActuals = new SortedSetBuffer<TimeFrame>(0);
			this.CostActuals = new CostActualBuffer(0);
		}

		#endregion

		#region instance methods (protected)

		/// <summary>
		/// Swaps in clones of both actual buffers after the base clone step.
		/// </summary>
		protected override void InitializeClone()
		{
			base.InitializeClone();
			this.AmountActuals = this.AmountActuals.Clone();
			this.CostActuals = this.CostActuals.Clone();
		}

		#endregion
	}
}
