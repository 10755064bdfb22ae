/*
 * Holds a resource allocation's position, exclusion flag and comments. It also has a nested Item
 * buffer per allocation item, which carries assignment info, a spread, a task selection, an
 * allocation method and two levels. Item sets up, clones and tears down its Info and Spread parts
 * around the base buffer's own lifecycle steps.
 */
using System.Diagnostics;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ResourceAllocationDataBuffer: BOStandardDataBuffer
	{
		#region Fields

		internal ResourceAllocationPosition Position;
		internal bool ExcludeAllocations;

		internal string Comments;

		#endregion

		#region Construction

		private ResourceAllocationDataBuffer() {}

		#endregion

		#region Items Access

		internal ResourceAllocation Owner
		{
			get { return (ResourceAllocation)base.Owner; }
		}

		#endregion

		#region Public Types

		public class Item: BODataBuffer
		{
			#region Fields

			internal ResourceAssignmentInfoBuffer Info;
			internal SpreadBuffer Spread;

			private TaskSelection taskSelection;

			internal ResourceAllocationMethod AllocationMethod;

			internal short BaseLevel;
			internal short AllocationLevel;

			#endregion

			#region Properties

			internal TaskSelection TaskSelection
			{
				[DebuggerStepThrough] get { return taskSelection; }
				[DebuggerStepThrough] set { this.SetReferenceField(ref taskSelection, value); }
			}

			#endregion

			#region Construction

			internal Item() {}

			#endregion

			#region Items Access

			internal new ResourceAllocationItem Owner
			{
				get { return (ResourceAllocationItem)base.Owner; }
			}

			#endregion

			#region BODataBuffer

			internal override void Initialize(BusinessObject owner)
			{
				base.Initialize(owner);

				// Info is initialized with this buffer and Spread is built from Owner, so both
				// follow base.Initialize(owner).
				Info.Initialize(this);
				Spread = new SpreadBuffer(Owner);
			}

			protected override void InitializeClone()
			{
				base.InitializeClone();

				// After the base step, Info is re-bound to the clone and Spread is replaced by its
				// clone.
				Info.InitializeClone(this);
				Spread = Spread.Clone();
			}

			internal override void Dispose()
			{
				// Info is released before the base buffer.
				Info.Dispose();

				base.Dispose();
			}

			#endregion
		}

		#endregion
	}
}
