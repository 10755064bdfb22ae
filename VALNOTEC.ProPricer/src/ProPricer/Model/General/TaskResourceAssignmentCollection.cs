/*
 * Holds the resource assignments of one task. The list is derived data that is rebuilt on demand:
 * reading the count calls EnsureIsUpdated, which asks the price manager to update the collection
 * unless it is already loaded or updating, or the parent task is being disposed or deleted. Update
 * walks the automatic group assignments placed before existing groups, then the task's resource
 * groups, then the automatic groups placed after. EndUpdate marks the list loaded, raises a reset
 * and tells each assignment that costs changed. Attach, Detach and OnChanged track membership with
 * a state flag on each assignment and forward to the price manager. Enumerators stay valid only
 * while the version they captured is unchanged.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides the means to assign a resource to a task.
    /// </summary>
    public sealed class TaskResourceAssignmentCollection
      : CoreCollection<IResourceAssignment>, ICoreEnumerable<IResourceAssignment>, ICoreEnumerable,
        IParentProvider<Task>
    {
      /// <summary>
      /// The assignments currently in the list, and a counter that changes on each completed
      /// rebuild so open enumerators can detect it.
      /// </summary>
      internal SetBuffer<ICoreResourceAssignment> items;
      internal int version;

      /// <summary>
      /// Give names to the state flags that IsUpdated, IsUpdating and IsUpdatePending use: Loaded,
      /// Updating and Refreshing.
      /// </summary>
      private const StateFlags UpdatedFlag = StateFlags.Loaded;

      private const StateFlags UpdatingFlag = StateFlags.Updating;

      private const StateFlags UpdatePendingFlag = StateFlags.Refreshing;

      internal TaskResourceAssignmentCollection(Task parent)
      {
        this.Parent = parent;
        this.items = new SetBuffer<ICoreResourceAssignment>(0);
        this.SetStateFlags(StateFlags.Initialized, true);
      }

      /// <summary>
      /// Gets the parent task.
      /// </summary>
      public Task Parent
      {
        get;
        private set;
      }
      protected override CoreObject GetParentObject()
      {
        return this.Parent;
      }
      internal override int CoreCount
      {
        get
        {
          this.EnsureIsUpdated();
          return this.items.Count;
        }
      }
      /// <summary>
      /// Reads the buffer directly without updating first. Enumerators call InitializeEnumerator,
      /// which does update, before reading positions.
      /// </summary>
      IResourceAssignment ICoreEnumerable<IResourceAssignment>.CoreGetAt(int position)
      {
        return (IResourceAssignment)this.items.GetAt(position);
      }
      Workspace.SynchronizationScope ICoreEnumerable.OpenSynchronizationScope()
      {
        return this.OpenSynchronizationScope();
      }
      void ICoreEnumerable.EnsureIsAccessible()
      {
        this.EnsureIsAccessible();
      }
      void ICoreEnumerable.InitializeEnumerator(ref int dataStamp, ref object data)
      {
        this.EnsureIsUpdated();
        // Records the version the enumerator starts from.
        dataStamp = this.version;
      }
      bool ICoreEnumerable.ValidateEnumerator(int dataStamp, object data)
      {
        return dataStamp == this.version;
      }
      /// <summary>
      /// This interface count does not update first, unlike the internal CoreCount above.
      /// </summary>
      int ICoreEnumerable.CoreCount
      {
        get
        {
          return this.items.Count;
        }
      }
      private CallaTiaManager PriceManager
      {
        get
        {
          return this.ParentProposal.PriceManager;
        }
      }
      internal bool IsUpdated
      {
        get
        {
          return this.StateIs(StateFlags.Loaded);
        }
        private set
        {
          this.SetStateFlags(StateFlags.Loaded, value);
        }
      }
      internal bool IsUpdating
      {
        get
        {
          return this.StateIs(StateFlags.Updating);
        }
        private set
        {
          this.SetStateFlags(StateFlags.Updating, value);
        }
      }
      internal bool IsUpdatePending
      {
        get
        {
          return this.StateIs(StateFlags.Refreshing);
        }
        private set
        {
          this.SetStateFlags(StateFlags.Refreshing, value);
        }
      }
      internal bool IsUpdatedOrUpdating()
      {
        return this.StateIsAnyOf(StateFlags.Loaded | StateFlags.Updating);
      }
      internal void Invalidate()
      {
        this.IsUpdated = false;
      }
      internal void EnsureIsUpdated()
      {
        // Returning while Updating is set prevents a nested rebuild during Update or during the
        // guarded price manager callbacks.
        if (this.IsUpdatedOrUpdating() || this.Parent.StateIsAnyOf(StateFlags.Disposed | StateFlags.Deleted | StateFlags.Disposing | StateFlags.Deleting))
        {
          return;
        }

        this.PriceManager.EnsureIsUpdated(this);
      }
      internal void Update(DerivativeUpdateMode updateMode)
      {
        // Sets Updating for the whole pass, so that any EnsureIsUpdated call made during the pass
        // returns at once.
        this.IsUpdating = true;
        // The second pass skips rerunning the automatic group update.
        if (updateMode != DerivativeUpdateMode.SecondPass)
        {
          this.Parent.autoGroupAssignments.Update();
        }
        this.Parent.autoGroupAssignments.UpdateResourceAssignments(AutogroupPosition.BeforeExistingGroups, updateMode);
        if (this.Parent.resourceGroups != null && this.Parent.resourceGroups.items.Count != 0)
        {
          foreach (ResourceGroupAssignment groupAssignment in this.Parent.resourceGroups.items)
          {
            groupAssignment.UpdateResourceAssignments(updateMode);
          }
        }
        this.Parent.autoGroupAssignments.UpdateResourceAssignments(AutogroupPosition.AfterExistingGroups, updateMode);
        // After a FirstPass, an update stays pending; any other mode clears the pending flag. This
        // method never sets Loaded; only EndUpdate does.
        this.IsUpdatePending = (updateMode == DerivativeUpdateMode.FirstPass);
        this.IsUpdating = false;
      }
      internal void EndUpdate()
      {
        this.IsUpdated = true;
        // Changing the version invalidates every enumerator opened before the rebuild.
        this.version++;
        this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
        if (this.items.Count == 0)
        {
          return;
        }

        // A single Costs change context is shared by every assignment and committed once, after
        // all of them have been notified.
        CostInfoChangeContext costInfoChangeContext = new CostInfoChangeContext(CostChangeInfo.Costs);
        using (var enumerator = this.items.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            ICoreResourceAssignment current = enumerator.Current;
            current.OnCostInfoChanged(costInfoChangeContext);
          }
        }
        costInfoChangeContext.Commit();
      }
      internal void Attach(ICoreResourceAssignment source, bool updating = false)
      {
        CoreObject coreObject = (CoreObject)source;
        // The TaskResourceAssignment flag marks an assignment as a member, so attaching it a
        // second time does nothing.
        if (coreObject.StateIs(StateFlags.TaskResourceAssignment))
        {
          return;
        }

        this.items.Add(source);
        coreObject.SetStateFlags(StateFlags.TaskResourceAssignment, true);
        // When the caller passes updating and the collection is not already updating, Updating is
        // set around the price manager callback, so EnsureIsUpdated returns early inside it.
        if (!updating || this.IsUpdating)
        {
          this.PriceManager.OnAttached(this, (IResourceAssignment)source);
          return;
        }
        this.IsUpdating = true;
        this.PriceManager.OnAttached(this, (IResourceAssignment)source);
        this.IsUpdating = false;
      }
      internal void Detach(ICoreResourceAssignment source, bool updating = false)
      {
        CoreObject coreObject = (CoreObject)source;
        // Only an assignment that is currently a member can be detached; any other call returns
        // without doing anything.
        if (!coreObject.StateIs(StateFlags.TaskResourceAssignment))
        {
          return;
        }

        this.items.Remove(source);
        coreObject.SetStateFlags(StateFlags.TaskResourceAssignment, false);
        if (!updating || this.IsUpdating)
        {
          this.PriceManager.OnDetached(this, (IResourceAssignment)source);
          return;
        }
        this.IsUpdating = true;
        this.PriceManager.OnDetached(this, (IResourceAssignment)source);
        this.IsUpdating = false;
      }
      internal void OnChanged(ICoreResourceAssignment source, bool updating = false)
      {
        CoreObject coreObject = (CoreObject)source;
        // Changes are reported only for members, and each report increases the assignment's
        // contentVersion.
        if (!coreObject.StateIs(StateFlags.TaskResourceAssignment))
        {
          return;
        }

        coreObject.contentVersion++;
        if (!updating || this.IsUpdating)
        {
          this.PriceManager.OnChanged(this, (IResourceAssignment)source);
          return;
        }
        this.IsUpdating = true;
        this.PriceManager.OnChanged(this, (IResourceAssignment)source);
        this.IsUpdating = false;
      }
      internal void OnCostInfoChanged(CostInfoChangeContext changeContext)
      {
        // If the change involves the calendar, exchange rates, resource decimals, rate modifiers,
        // the escalation base date or travel rates, each assignment's spreads are invalidated
        // before the change is passed on to it.
        bool flag = (changeContext.Info & (CostChangeInfo.Calendar | CostChangeInfo.ExchangeRates | CostChangeInfo.ResourceDecimals | CostChangeInfo.RateModifiers | CostChangeInfo.EscalationRateBaseDate | CostChangeInfo.TravelRates)) != 0;
        using (var enumerator = this.items.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            ICoreResourceAssignment current = enumerator.Current;
            if (flag)
            {
              TaskResourceAssignmentCollection.InvalidateSpreads(current);
            }
            current.OnCostInfoChanged(changeContext);
          }
        }
      }
      /// <summary>
      /// Invalidates both the spread and the equivalent-heads spread, passing true to each.
      /// </summary>
      private static void InvalidateSpreads(IResourceAssignment item)
      {
        item.Spread.Invalidate(true);
        item.EquivalentHeadsSpread.Invalidate(true);
      }
    }
}
