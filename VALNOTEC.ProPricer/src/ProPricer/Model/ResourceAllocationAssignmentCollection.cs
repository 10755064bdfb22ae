/*
 * Holds the assignments produced by one allocation item, keyed by Task so that each task has at
 * most one assignment. Update creates or refreshes the assignment for a task and then attaches it
 * to, or notifies, that task's own resourceAssignments collection. Remove and Clear detach and
 * dispose assignments. BeginUpdate and EndUpdate bracket a batch: SetModified raises version once
 * per batch, and EndUpdate raises a single Reset change. Enumerators store version as their stamp
 * and fail validation once it moves.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class ResourceAllocationAssignmentCollection : CoreCollection<ResourceAllocationAssignment>, ICoreEnumerable<ResourceAllocationAssignment>
	{
		#region "{ICoreEnumerable}"
		ResourceAllocationAssignment ICoreEnumerable<ResourceAllocationAssignment>.CoreGetAt(Int32 position)
		{
			return items.GetAt(position);
		}

		Workspace.SynchronizationScope ICoreEnumerable.OpenSynchronizationScope()
		{
			return this.OpenSynchronizationScope();
		}

		void ICoreEnumerable.EnsureIsAccessible()
		{
			EnsureIsAccessible();
		}
	
		/// <summary>
		/// The stamp is the current version; for example, with version 3 the stamp is 3. Any later
		/// Update, Remove or Clear raises version, so the stamp no longer validates.
		/// </summary>
		void ICoreEnumerable.InitializeEnumerator(ref Int32 dataStamp, ref Object data)
		{
			dataStamp = version;
		}
	
		Boolean ICoreEnumerable.ValidateEnumerator(Int32 dataStamp, Object data)
		{
			return (dataStamp == version);
		}

		Int32 ICoreEnumerable.CoreCount
		{
			get { return CoreCount; }
		}
		#endregion

		#region "{Attached members}"
		private ResourceAllocationItem parent;
		internal KeyedSetBuffer<Task, ResourceAllocationAssignment> items;
		internal Int32 version;
		#endregion

		#region "{State management}"
		/// <summary>
		/// Framework state flags are reused: Loaded stands for updated, Refreshing for updating and
		/// Modified for modified.
		/// </summary>
		private const StateFlags UpdatedFlag  = StateFlags.Loaded;
		private const StateFlags UpdatingFlag = StateFlags.Refreshing;
		private const StateFlags ModifiedFlag = StateFlags.Modified;

		internal Boolean IsUpdated
		{
			get { return StateIs(UpdatedFlag); }
			private set { SetStateFlags(UpdatedFlag, value); }
		}

		internal Boolean IsUpdating
		{
			get { return StateIs(UpdatingFlag); }
			private set { SetStateFlags(UpdatingFlag, value); }
		}

		internal Boolean IsModified
		{
			get { return StateIs(ModifiedFlag); }
			private set { SetStateFlags(ModifiedFlag, value); }
		}

		internal void Invalidate()
		{
			this.IsUpdated = false;
		}
		
		internal void BeginUpdate()
		{
			this.IsUpdating = true;
		}

		/// <summary>
		/// Only the first modification after EndUpdate raises version. For example, three Updates
		/// in one batch move version from 5 to 6 just once.
		/// </summary>
		private void SetModified()
		{
			if (!IsModified)
			{
				IsModified = true;
				++version;
			}
		}
		
		/// <summary>
		/// A Reset change is raised only when the batch actually modified something, and clearing
		/// IsModified lets the next batch raise version again.
		/// </summary>
		internal void EndUpdate()
		{
			this.IsUpdating = false;
			this.IsUpdated  = true;
			if (IsModified)
			{
				IsModified = false;
				this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
			}
		}
		#endregion

		#region "{Collection management}"
		internal ResourceAllocationAssignmentCollection(ResourceAllocationItem parent) : base()
		{
			// TaskMapper makes the task the key, which is what lets Update and Remove look
			// assignments up by task.
			var items = new KeyedSetBuffer<Task, ResourceAllocationAssignment>(TaskMapper.Instance);
	
			this.items = items;
	
			this.parent  = parent;
			SetStateFlags(StateFlags.Initialized, true);
		}
		
		internal void Update(Task task, DequeBuffer<ICoreResourceAssignment> baseResourceAssignments, AmountBuffer allocationValues)
		{
			var MustAdd = false;
			ResourceAllocationAssignment assignment;

			// A missing task gets a new assignment that is added to the buffer before being
			// updated.
			if (!items.TryGetItem(task, out assignment))
			{
				assignment = new ResourceAllocationAssignment(this, task);
				items.Add(assignment);
				MustAdd    = true;
			}
			
			// The values are refreshed using the spread period from the parent item's data buffer.
			assignment.Update(baseResourceAssignments, allocationValues, parent.DataBuffer.Spread.Period);
			SetModified();

			// A new assignment is attached to the task, while an existing one is only reported as
			// changed.
			if (MustAdd)
			{
				task.resourceAssignments.Attach(assignment, true);
			}
			else
			{
				task.resourceAssignments.OnChanged(assignment, true);
			}
		}

		internal void Remove(Int32 index)
		{
			// Removes by position, then detaches the assignment from its task and disposes it.
			// Remove(Task) does nothing when the task is absent.
			var assignment = items.RemoveAt(index);

			SetModified();
			
			assignment.Task.resourceAssignments.Detach(assignment, true);
			assignment.Dispose();
		}

		internal void Remove(Task task)
		{
			var Index = items.IndexOf(task);
			if (Index >= 0)
			{
				Remove(Index);
			}
		}

		internal void Clear()
		{
			if (items.Count == 0)
			{
				return;
			}

			// Iterates backwards, skipping the detach when a task has no resourceAssignments.
			// During an update, the reset is deferred to EndUpdate; otherwise storage is trimmed,
			// version is raised and Reset is raised immediately.
			var SetNewVersion = this.IsUpdating;
			for (var Position = items.Count - 1; Position >= 0; --Position)
			{
				var Assignment = items.GetAt(Position);
				if (Assignment.Task.resourceAssignments != null)
				{
					Assignment.Task.resourceAssignments.Detach(Assignment, SetNewVersion);
				}
				Assignment.Dispose();
			}

			if (SetNewVersion)
			{
				items.Clear();
				SetModified();
			}
			else
			{
				items.TrimToZero();

				++version;
				this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
			}
		}
		#endregion

		#region "{Object management}"
		protected override void OnDispose()
		{
			// Clearing on dispose detaches every assignment from its task before base disposal.
			Clear();
			base.OnDispose();
		}

		protected override CoreObject GetParentObject()
		{
			return this.parent;
		}
		#endregion

		#region "{Properties}"
		public ResourceAllocationItem Parent
		{
			get { return this.parent; }
		}
		
		public Proposal ParentProposal
      {
			get { return this.parent.ParentProposal; }
		}

		internal override System.Int32 CoreCount
		{
			get { return items.Count; }
		}
		#endregion

		#region "{Public members}"
		public ResourceAllocationAssignment Find(Task task)
		{
			using (var OpenScope = OpenAccessibleScope())
			{
				return FindInternal(task);
			}
		}

		/// <summary>
		/// Skips the accessible scope and returns the default, null, when the task has no
		/// assignment.
		/// </summary>
		internal ResourceAllocationAssignment FindInternal(Task task)
		{
			return items.Find(task).GetValueOrDefault();
		}
		#endregion
	}
}
