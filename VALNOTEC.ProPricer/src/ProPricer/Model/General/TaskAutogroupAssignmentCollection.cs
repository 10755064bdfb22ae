using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The resource groups the proposal's autogroups make on a task: one for each autogroup that
    /// applies to the task while the proposal applies autogroups, in the order of the autogroups.
    /// The groups are rebuilt with the task's resource assignments.
    /// </summary>
    public sealed class TaskAutogroupAssignmentCollection
      : CoreCollection<IResourceGroupAssignment>, ICoreEnumerable<IResourceGroupAssignment>, ICoreEnumerable,
        IResourceGroupAssignmentCollection<IResourceGroupAssignment>
    {
      internal DequeBuffer<TaskAutogroupAssignment> items;
      /// <summary>
      /// Bumped whenever the groups change so that enumerators opened before fail validation.
      /// </summary>
      internal int version;

      internal TaskAutogroupAssignmentCollection(Task parent)
      {
        this.Parent = parent;
        this.items = new DequeBuffer<TaskAutogroupAssignment>(0);
        this.SetStateFlags(StateFlags.Initialized | StateFlags.Loaded, true);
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
      IResourceGroupAssignment ICoreEnumerable<IResourceGroupAssignment>.CoreGetAt(int position)
      {
        return this.items[position];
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
        dataStamp = this.version;
      }
      bool ICoreEnumerable.ValidateEnumerator(int dataStamp, object data)
      {
        return dataStamp == this.version;
      }
      int ICoreEnumerable.CoreCount
      {
        get
        {
          return this.items.Count;
        }
      }

      protected override void OnDispose()
      {
        while (this.items.Count != 0)
        {
          var item = this.items.RemoveFromBack();
          item.Detach();
          item.Dispose();
        }
        base.OnDispose();
      }

      /// <summary>
      /// The groups are built by the task's resource assignment update, so reading them runs that
      /// update first.
      /// </summary>
      private void EnsureIsUpdated()
      {
        this.Parent.resourceAssignments.EnsureIsUpdated();
      }

      /// <summary>
      /// Matches the groups to the autogroups that now apply to the task. A group whose autogroup
      /// still applies is kept with its assignments; groups of autogroups that no longer apply
      /// are detached and disposed.
      /// </summary>
      internal void Update()
      {
        var proposal = this.Parent.ParentProposal;
        var processedFlags = ArrayHelper.Create<bool>(this.items.Count);
        var result = new DequeBuffer<TaskAutogroupAssignment>(0);
        var changed = false;
        if (proposal.DataBuffer.ApplyAutogroups)
        {
          foreach (Autogroup autogroup in proposal.Autogroups.items)
          {
            if (!autogroup.IsApplicableFor(this.Parent))
              continue;
            var index = -1;
            for (var i = 0; i < processedFlags.Length; i++)
            {
              if (!processedFlags[i] && ReferenceEquals(this.items[i].Source, autogroup))
              {
                index = i;
                break;
              }
            }
            if (index >= 0)
            {
              processedFlags[index] = true;
              changed |= index != result.Count;
              result.Add(this.items[index]);
            }
            else
            {
              result.Add(new TaskAutogroupAssignment(this, autogroup));
              changed = true;
            }
          }
        }
        for (var i = processedFlags.Length - 1; i >= 0; i--)
        {
          if (processedFlags[i])
            continue;
          var item = this.items[i];
          item.Detach();
          item.Dispose();
          changed = true;
        }
        this.items = result;
        if (!changed)
          return;
        this.version++;
        this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
      }

      /// <summary>
      /// Updates the resource assignments of the groups whose autogroup has the given position.
      /// </summary>
      internal void UpdateResourceAssignments(AutogroupPosition position, DerivativeUpdateMode updateMode)
      {
        foreach (var item in this.items)
        {
          if (item.Source.DataBuffer.Position == position)
            item.UpdateResourceAssignments(updateMode);
        }
      }
    }

    /// <summary>
    /// The resource group an autogroup makes on one task: its base resource assignments come from
    /// the task, its derivative resource assignments from the autogroup's derivative resources.
    /// </summary>
    public sealed class TaskAutogroupAssignment : CoreObject, IResourceGroupAssignment
    {
      private readonly ResourceGroupBaseResourceAssignmentCollection baseResourceAssignments;
      private readonly ResourceGroupDerivativeResourceAssignmentCollection derivativeResourceAssignments;

      internal TaskAutogroupAssignment(TaskAutogroupAssignmentCollection parentCollection, Autogroup source)
      {
        this.ParentCollection = parentCollection;
        this.Source = source;
        this.baseResourceAssignments = new ResourceGroupBaseResourceAssignmentCollection(this);
        this.derivativeResourceAssignments = new ResourceGroupDerivativeResourceAssignmentCollection(this);
        this.SetStateFlags(StateFlags.Initialized, true);
      }

      public new TaskAutogroupAssignmentCollection ParentCollection
      {
        get;
        private set;
      }

      IResourceGroupAssignmentCollection<IResourceGroupAssignment> IResourceGroupAssignment.ParentCollection => this.ParentCollection;

      public Task Parent => this.ParentCollection.Parent;

      public Autogroup Source
      {
        get;
        private set;
      }

      IResourceGroupAssignmentDefinition IResourceGroupAssignment.Source => this.Source;

      public TimePeriod BasePeriod
      {
        get
        {
          using (this.OpenSynchronizationScope())
            return this.GetBasePeriod();
        }
      }

      public ResourceGroupBaseResourceAssignmentCollection BaseResourceAssignments => this.baseResourceAssignments;

      public ResourceGroupDerivativeResourceAssignmentCollection DerivativeResourceAssignments => this.derivativeResourceAssignments;

      Task ITaskInfoProvider.Task => this.Parent;

      public IPeriodProvider ConstrainingPeriodSource => this.Parent;

      public TimePeriod ConstrainingPeriod => this.Parent.Period;

      public TimePeriod TimescaledConstrainingPeriod => this.Parent.TimescaledPeriod;

      protected override CoreCollection GetParentCollection()
      {
        return this.ParentCollection;
      }

      protected override string GetComponentDescription()
      {
        return BODescription.Autogroup;
      }

      /// <summary>
      /// The base assignments are taken again except in a second pass, which only redistributes
      /// the derivative resources.
      /// </summary>
      internal void UpdateResourceAssignments(DerivativeUpdateMode updateMode)
      {
        if (updateMode != DerivativeUpdateMode.SecondPass)
          this.baseResourceAssignments.Update();
        this.derivativeResourceAssignments.Update(updateMode);
      }

      /// <summary>
      /// Takes the group's derivative assignments off the task.
      /// </summary>
      internal void Detach()
      {
        this.derivativeResourceAssignments.Detach();
        this.baseResourceAssignments.Detach();
      }
    }
}
