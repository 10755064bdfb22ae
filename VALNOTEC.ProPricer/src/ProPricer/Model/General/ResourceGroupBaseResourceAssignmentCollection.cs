/*
 * Keeps the set of resource assignments that a resource-group assignment uses as its base: those
 * that pass the source's base filter and have a spread at the source's base amount level. Update
 * recomputes the set, and only when something was added or removed does it bump version and raise
 * a Reset change. Count and enumeration first bring the parent task's resource assignment
 * container up to date, and enumerators compare their stamp with version to detect changes. Detach
 * and disposal empty the set.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using System.Linq;
	using Core;
	using Data;

	/// A collection of base resource assignment objects that belong to a <see cref="IResourceGroupAssignment"/> object.
	public sealed class ResourceGroupBaseResourceAssignmentCollection : CoreCollection<IResourceAssignment>, ICoreEnumerable<IResourceAssignment>, ICoreEnumerable
	{
		internal VALNOTEC.Core.Collections.SetBuffer<IResourceAssignment> items;
		/// <summary>
		/// Incremented by each Update that changed the contents, so enumerators stamped earlier
		/// fail ValidateEnumerator.
		/// </summary>
		internal int version;

		internal ResourceGroupBaseResourceAssignmentCollection(IResourceGroupAssignment parent)
		{
			this.Parent = parent;
			this.items = new VALNOTEC.Core.Collections.SetBuffer<IResourceAssignment>(0);
			this.SetStateFlags(StateFlags.Initialized | StateFlags.Loaded, true);
		}

		/// Gets the parent <see cref="IResourceGroupAssignment"/> object.
		public IResourceGroupAssignment Parent { get; private set; }
		protected override CoreObject GetParentObject() => this.Parent.Component;
		/// Gets the parent <see cref="Task"/> object.
		public Task ParentTask => this.Parent.Parent;

		protected override void OnDispose()
		{
			this.Detach();
			base.OnDispose();
		}

		internal override int CoreCount
		{
			get
			{
				// Brings the parent task's assignment container up to date before the buffer is
				// read.
				this.EnsureIsUpdated();
				return this.items.Count;
			}
		}
		IResourceAssignment ICoreEnumerable<IResourceAssignment>.CoreGetAt(int position) => this.items.GetAt(position);

		Workspace.SynchronizationScope ICoreEnumerable.OpenSynchronizationScope() => this.OpenSynchronizationScope();
		void ICoreEnumerable.EnsureIsAccessible() => this.EnsureIsAccessible();
		void ICoreEnumerable.InitializeEnumerator(ref int dataStamp, ref object data)
		{
			this.EnsureIsUpdated();
			dataStamp = this.version;
		}
		bool ICoreEnumerable.ValidateEnumerator(int dataStamp, object data) => dataStamp == this.version;
		int ICoreEnumerable.CoreCount => this.CoreCount;

		// internals:
		internal void Detach()
		{
			// An already empty collection raises no Reset.
			if (!this.Clear())
				return;
			this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
		}
		private void EnsureIsUpdated() => this.ParentTask.resourceAssignments.EnsureIsUpdated();
		internal void Update()
		{
			if (!this.UpdateCore())
				return;
			this.version++;
			this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
		}
		private bool Clear()
		{
			if (this.items.Count == 0)
				return false;
			this.items.Clear();
			return true;
		}
		private bool UpdateCore()
		{
			var source = this.Parent.Source;
			// The base filter items are refreshed before the base level and filter are read from
			// the source.
			source.BaseFilterItems.Update();
			var baseAmountLevel = source.ToCore().GetBaseAmountLevel();
			// An undefined base level, or a filter that cannot match, empties the set; the return
			// value reports whether anything was removed.
			if (baseAmountLevel.Type.IsUndefined())
				return this.Clear();
			var filter = source.BaseFilterItems.Filter;
			if (!filter.CanMatch)
				return this.Clear();
			System.Collections.Generic.IEnumerable<IResourceAssignment> items;
			// Regular tasks and autogroup sources take candidates from the task's own assignments;
			// otherwise they come from the proposal's regular tasks, optionally narrowed by the
			// parent's task selection.
			if (this.ParentTask.Type == TaskType.Regular || source is Autogroup)
				items = this.ParentTask.ResourceAssignments.items;
			else
			{
				var parent = (ResourceGroupAssignment)this.Parent;
				var tasks = Model.General.Extensions.Regular(this.ParentProposal.Tasks.items);
				var taskSelection = parent.BaseFilterTaskSelection;
				if (taskSelection != null)
					tasks = tasks.Where(taskSelection.GetFilter().Invoke);
				items = tasks.ResourceAssignments(true);
			}
			items = items.Where(filter.Matches);
			// Flags cover only the items present before this pass; Put returns true for a new
			// item, which counts as a change, and otherwise gives the existing item's position,
			// which is marked as kept.
			var flags = new bool[this.items.Count];
			var counter = 0;
			foreach (var item in items)
			{
				if (baseAmountLevel.GetSpread(item) == null)
					continue;
				if (this.items.Put(item, out var position))
					counter++;
				else flags[position] = true;
			}
			// Unmarked old items are removed from the back so removals don't shift the positions
			// still to visit; with A, B, C where only B is seen again, C and then A go and counter
			// becomes 2.
			for (var i = flags.Length - 1; i >= 0; i--)
			{
				if (flags[i])
					continue;
				this.items.RemoveAt(i);
				counter++;
			}
			return counter != 0;
		}
	}
}
