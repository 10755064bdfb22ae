/*
 * Holds edit state for a material assignment, mainly the current Task paired with the read-lock
 * set taken on it. The lock set is swapped every time the task changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  public sealed class MaterialAssignmentEditContext : BOSpreadEditContext<MaterialAssignmentDataBuffer>
  {
    internal AssemblyElement assemblyElement;

    internal Boolean ProcessElements       = true;
    internal Boolean ProcessMatAssocCosts  = true;
    private  Task    initialTask;
    private  Task    task;
    internal LockSet TaskLocks;
    internal Boolean TaskLockInitialized;

    internal MaterialAssignmentEditContext()
    {}

    internal Task InitialTask
    {
      get => initialTask;
      // Sets both fields directly and skips the Task setter, so no lock is taken and any current
      // TaskLocks are kept.
      set => task = initialTask = value;
    }

    internal Task Task
    {
      get => task;
      set
      {
        // Assigning the same task again does nothing, so its lock is neither released nor taken
        // again.
        if (task == value)
          return;

        // The new lock is taken before the old set is released, so if PutReadLock throws, task and
        // TaskLocks stay unchanged. A null task or the initial task gets no lock, so switching
        // back to InitialTask only releases the previous set.
        var locks = value is not null && value != initialTask ? value.PutReadLock() : null;

        TaskLocks?.Dispose();
        task = value;
        TaskLocks = locks;
      }
    }
  }
}
