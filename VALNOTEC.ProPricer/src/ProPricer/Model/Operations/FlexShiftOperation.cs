/*
 * Shifts a proposal's tasks, materials and other shift targets in time as one batch inside the
 * proposal's Edit mode. Invoke builds the operation and runs Execute. Execute checks access,
 * returns early when the parameters would change nothing, opens the proposal for edit, selects
 * tasks through the filter and preprocess callbacks, and processes non-summary tasks before
 * summary tasks. Each target is shifted by calling its FlexShift with this operation, so the
 * target can call back into its members. Open edits are tracked on editQueue in nesting order so
 * that failures cancel them, and Dispose cancels any that are left open.
 */
using System;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Operations
{
    // Not a user operation but a software batch requiring manipulations with the Edit mode.
    // It could be folded into the Proposal. However opening the Edit mode manually involves
    // more low-level code. This class acts as an encapsulated adapter to this mode.
    internal class FlexShiftOperation : EditClient, ISecurityController, IDisposable
    {
        private FlexShiftParameters parameters;
        private DequeBuffer<IFlexShiftTarget> editQueue;
        private DequeBuffer<MaterialAssignment> materialProcessQueue;

        /// <summary>
        /// Tasks chosen for shifting; Process(MaterialAssignment) only queues materials whose task
        /// is in this set.
        /// </summary>
        public SetBuffer<Task> SelectedTasks;
        /// <summary>
        /// These sets ensure that a task or material is shifted at most once per operation, however
        /// many paths reach it.
        /// </summary>
        public SetBuffer<Task> ProcessedTasks;
        public SetBuffer<MaterialAssignment> ProcessedMaterials;

        public bool ApplyToProposalPeriod; // Means that all entities need to be shifted by the difference between the original and the new periods.
        /// <summary>
        /// Periods recorded before shifting, keyed by provider; GetOriginalPeriod falls back to the
        /// current period for any provider not recorded here.
        /// </summary>
        private MapBuffer<IPeriodProvider, TimePeriod> originalPeriodInfo;
        
        public FlexShiftOperation(IEditClient client, FlexShiftParameters parameters)
            : base(client)
        {
            if (parameters == null) throw new ArgumentNullException("parameters");
            this.parameters = parameters;

            this.SelectedTasks = new SetBuffer<Task>(0);
            this.ProcessedTasks = new SetBuffer<Task>(0);
            this.ProcessedMaterials = new SetBuffer<MaterialAssignment>(0);
            this.originalPeriodInfo = new MapBuffer<IPeriodProvider, TimePeriod>(0);
        }
        public FlexShiftParameters Parameters { get { return parameters; } }
        
        #region Invocation

        public static void Invoke(Proposal proposal, FlexShiftParameters parameters)
        {
            // The using block makes Dispose run, so edits still open after a failure are
            // cancelled. The proposal is set through the initializer because the constructor takes
            // no proposal.
            using (FlexShiftOperation op = new FlexShiftOperation(null, parameters) { proposal = proposal })
            {
                op.Execute();
            }
        }

        #endregion

        #region ISecurityController interface

        void ISecurityController.DemandPermissions(CoreComponent component, PermissionSet items)
        {
            // When the proposal is asked for Edit, Edit is removed from the request. If nothing
            // else was requested the check passes; otherwise the remaining rights are demanded.
            // For example, Edit|Access on the proposal demands only Access, while any request on
            // another component is demanded unchanged.
            if (ReferenceEquals(component, proposal) && (items & PermissionSet.Edit) != 0
                && (items &= ~PermissionSet.Edit) == 0) return;
                // The Edit permission is supplanted by the Redact permission.
            component.DemandPermissions(items);
        }

        #endregion

        #region Execution

        private Proposal proposal;

        private void Execute()
        {
            // The proposal must be accessible and not already in Edit mode, and the user needs
            // Access on the FlexShift target before anything changes.
            proposal.EnsureIsAccessible();
            proposal.EnsureStateCondition(!proposal.IsEditing());
            proposal.SecurityManager.DemandPermissions(SecurityTarget.FlexShift, PermissionSet.Access, proposal);

            // There is nothing to do when both offsets are zero and there is no curve. The second
            // exit covers a window that does not shrink (a start offset of -5 and an end offset of
            // 3, for instance) with no curve, no kept distribution and a resource filter set.
            if (parameters.StartDateOffset == 0 && parameters.EndDateOffset == 0 && parameters.Curve == null)
                return;
            else if (parameters.StartDateOffset <= 0 && parameters.EndDateOffset >= 0
                && parameters.Curve == null && !parameters.KeepOriginalDistribution && parameters.ResourceFilter != null)
                return;

            // The proposal itself enters Edit mode first, so it becomes editQueue[0], which
            // EnsureCanRemove relies on.
            this.BeginEdit(proposal);
            try
            {
                // Captured so the end of the run can detect whether the proposal period changed.
                TimePeriod originalPeriod = proposal.PeriodInternal;

                if (parameters.OnStart != null) { parameters.OnStart(); }

                // Find tasks included to modification.
                foreach (Task task in proposal.Tasks.Items(false, false))
                {
                    // PreprocessTask runs only for tasks that pass TaskFilter; if it returns
                    // false, the task is dropped.
                    if (parameters.TaskFilter == null || parameters.TaskFilter(task))
                        if (parameters.PreprocessTask == null || parameters.PreprocessTask(task))
                            SelectedTasks.Add(task);
                }

                // The whole proposal period shifts only when nothing is filtered and every core
                // task was selected, so a PreprocessTask that rejects a single task turns this
                // off.
                this.ApplyToProposalPeriod = parameters.TaskFilter == null && parameters.ResourceFilter == null
                    && SelectedTasks.Count == proposal.Tasks.CoreCount;
                // Recorded before Execute(proposal) shifts the period, so
                // GetOriginalPeriod(proposal) returns the pre-shift value afterwards.
                AddOriginalPeriod(proposal, proposal.PeriodInternal);
                Execute(proposal);

                if (this.ApplyToProposalPeriod)
                {
                    // Resource allocations are shifted only together with the whole-period shift.
                    foreach (ResourceAllocation resource in proposal.ResourceAllocations.items)
                        ProcessCore(resource);
                }

                // Exclude existing summary tasks to let them process after summarized tasks.
                DequeBuffer<Task> summaryTasks = new DequeBuffer<Task>(0);
                foreach (Task selectedTask in SelectedTasks)
                    if (selectedTask.Type == TaskType.Summary)
                        summaryTasks.Add(selectedTask);
                    else Process(selectedTask);

                // Now process summary tasks to ensure that the summarization is shifted already.
                foreach (Task task in summaryTasks)
                    Process(task);

                // ContentChanged is raised only when the proposal period actually moved.
                if (proposal.PeriodInternal != originalPeriod) proposal.ContentChanged();

                // OnCommit runs while the proposal is still in Edit mode, before EndEdit.
                if (parameters.OnCommit != null) { parameters.OnCommit(); }
                this.EndEdit(proposal);
            }
            catch
            {
                // Any failure cancels the proposal edit and rethrows; target edits nested inside
                // it were already cancelled by ProcessCore.
                this.CancelEdit(proposal);
                throw;
            }
        }

        #endregion
        
        /// <summary>
        /// Example: a period from 10 to 20 with offsets -2 and 5 becomes 8 to 25 in the same unit;
        /// with both offsets zero, the same period is returned.
        /// </summary>
        public TimePeriod ApplyTo(TimePeriod period)
        {
            if (parameters.StartDateOffset == 0 && parameters.EndDateOffset == 0) return period;
            return new TimePeriod(period.Unit, period.Start.Value + parameters.StartDateOffset, period.End.Value + parameters.EndDateOffset);
        }
        
        public void Process(Task target)
        {
            // Put returns false for a task already processed, so repeated calls do nothing and
            // OnTaskProcessed fires once per task.
            if (!ProcessedTasks.Put(target)) return;
            ProcessCore(target);
            if (parameters.OnTaskProcessed != null) { parameters.OnTaskProcessed(); }
        }

        public void Process(MaterialAssignment target)
        {
            // Queue depth on entry; this call pops only the entries it pushed, so nested calls
            // made through Process(material.Task) leave outer entries intact.
            int target_level = materialProcessQueue.Count;
            MaterialAssignment currentTarget = target;
            // Walks up the parent chain until it reaches the top or an already processed material,
            // queuing each material whose task is selected.
            while (currentTarget != null && !ProcessedMaterials.Contains(currentTarget))
            {
                Task task = currentTarget.Task;
                if (task != null && SelectedTasks.Contains(task))
                    materialProcessQueue.Add(currentTarget);
                currentTarget = currentTarget.ParentMaterial;
            }
            // Popping from the back handles the topmost parent first, and each material's task is
            // shifted before the material itself. For a chain M3 under M2 under M1, all with
            // selected tasks, the order is M1, M2, M3.
            while (materialProcessQueue.Count > target_level)
            {
                MaterialAssignment material = materialProcessQueue.RemoveFromBack();
                Process(material.Task);
                if (ProcessedMaterials.Put(material))
                    ProcessCore(material);
            }
        }

        public void Process(IFlexShiftTarget target)
        {
            ProcessCore(target);
        }

        public void Process(IFlexShiftTargetEx target)
        {
            // Extended targets can decline the shift through CanFlexShift.
            if (target.CanFlexShift(this)) ProcessCore(target);
        }

        internal void AddOriginalPeriod(IPeriodProvider source, TimePeriod period) { originalPeriodInfo.Add(source, period); }
        internal TimePeriod GetOriginalPeriod(IPeriodProvider target)
        {
            TimePeriod period;
            if (originalPeriodInfo.TryGetValue(target, out period)) return period;
            
            return target.Period;
        }

        private void ProcessCore(IFlexShiftTarget target)
        {
            // Each target gets its own edit, which is ended on success or cancelled on failure
            // before the exception propagates.
            BeginEdit(target); try { Execute(target); EndEdit(target); }
            catch { CancelEdit(target); throw; }
        }

        public void Execute(IFlexShiftTarget target)
        {
            target.FlexShift(this);
        }

        /// <summary>
        /// editQueue mirrors the nesting of open edits; EndEdit and CancelEdit each pop the most
        /// recent one.
        /// </summary>
        private void BeginEdit(IFlexShiftTarget item) { item.BeginEdit(this); editQueue.Add(item); }
        private void EndEdit(IFlexShiftTarget item) { item.EndEdit(this); editQueue.RemoveFromBack(); }
        private void CancelEdit(IFlexShiftTarget item) { item.CancelEdit(this); editQueue.RemoveFromBack(); }

        public void EnsureCanRemoveActuals()
        {
            EnsureCanRemove(ref askedRemoveActuals, parameters.OnRemoveActuals);
        }
        public void EnsureCanRemoveFYFactors()
        {
            EnsureCanRemove(ref askedRemoveFYFactors, parameters.OnRemoveFYFactors);
        }
        private void EnsureCanRemove(ref bool invoked, Action callback)
        {
            // Each callback runs at most once per operation, and only when one is supplied; later
            // calls return at once.
            if (!invoked && callback != null)
            {
                invoked = true;
                // Runs the callback inside a release synchronization scope of the workspace of the
                // first edited item, which is the proposal when the run goes through Execute.
                using (editQueue[0].ParentWorkspace.OpenReleaseSynchronizationScope()) callback();
        } }
        bool askedRemoveActuals;
        bool askedRemoveFYFactors;

        /// <summary>
        /// Cancels the edits still open, innermost first; after a normal run the queue is already
        /// empty.
        /// </summary>
        void IDisposable.Dispose()
        {
            while (editQueue.Count > 0) editQueue.RemoveFromBack().CancelEdit(this);
        }
    }
}
