using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The material assignments placed on a task: every assignment that is the task root of its
    /// task (a top-level assignment, or an element whose task none of its ancestors shares). The
    /// assignments themselves live in the proposal's material tree; this view only follows them.
    /// </summary>
    public sealed class TaskMaterialAssignmentCollection
      : CoreCollection<MaterialAssignment>, ICoreEnumerable<MaterialAssignment>, ICoreEnumerable,
        IParentProvider<Task>
    {
      /// <summary>
      /// Assignments attached to the parent task; membership is mirrored by the
      /// IsTaskMaterialAssignment state of each assignment.
      /// </summary>
      internal SetBuffer<MaterialAssignment> items;
      /// <summary>
      /// Bumped on every change of membership so that open enumerators fail validation.
      /// </summary>
      internal int version;

      internal TaskMaterialAssignmentCollection(Task parent)
      {
        this.Parent = parent;
        this.items = new SetBuffer<MaterialAssignment>(0);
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
          return this.items.Count;
        }
      }
      MaterialAssignment ICoreEnumerable<MaterialAssignment>.CoreGetAt(int position)
      {
        return this.items.GetAt(position);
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

      /// <summary>
      /// Adds a new material assignment on this task: a top-level assignment of the proposal when
      /// parent is null, otherwise an element of parent. The new assignment takes this task
      /// unless it already has it from its parent.
      /// </summary>
      public MaterialAssignment AddNew(MaterialAssignment parent)
      {
        using (this.OpenSynchronizationScope())
        {
          this.EnsureIsAccessible();
          MaterialAssignmentCollection collection = parent == null ? this.Parent.ParentProposal.Materials : parent.Elements;
          MaterialAssignment item = collection.AddNew();
          if (!ReferenceEquals(item.Task, this.Parent))
          {
            item.Task = this.Parent;
          }
          return item;
        }
      }

      internal void Attach(MaterialAssignment item)
      {
        // Attaching an assignment that is already attached does nothing.
        if (item.dataState.IsTaskMaterialAssignment)
        {
          return;
        }

        this.items.Add(item);
        item.dataState.IsTaskMaterialAssignment = true;
        this.version++;
        this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
      }
      internal void Detach(MaterialAssignment item)
      {
        if (!item.dataState.IsTaskMaterialAssignment)
        {
          return;
        }

        this.items.Remove(item);
        item.dataState.IsTaskMaterialAssignment = false;
        this.version++;
        this.RaiseOnChanged(CoreCollectionChangedEventArgs.Reset, false);
      }
      internal void OnChanged(MaterialAssignment item)
      {
        if (!item.dataState.IsTaskMaterialAssignment)
        {
          return;
        }

        this.RaiseOnChanged(CoreCollectionChangedEventArgs.ItemChanged(item), false);
      }
    }
}
