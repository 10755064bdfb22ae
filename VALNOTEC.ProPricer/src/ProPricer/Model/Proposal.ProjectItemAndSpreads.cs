/*
 * Runs the proposal's server-side exclusive access commands and rebuilds loaded content when the
 * locked state changes. It links the proposal to a parent project through a project item and
 * clears task and task-resource auto-numbers inside child transactions, recording undo data only
 * for persistent items. It also checks spreads against a new timescale or fiscal setup, and after
 * a timescale or fiscal offset change it invalidates the spreads of resource allocations and of
 * each task's resources, activities, travels, groups, sets, formulas and materials. Three-point
 * estimate lookups are cached in the caller's info struct.
 */
using System;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
    using AutoNumber = Core.DataBuffers.AutoNumber;

    public sealed partial class Proposal
    {
        /// <summary>
        /// Maps proposal data categories onto generic core flags, and the private constructor keeps
        /// the class from being instantiated. All combines Master, Master1, Master2, Detail1 and
        /// AccessTags, so it covers every named flag here plus Master.
        /// </summary>
        internal sealed class DataFlags : BusinessEntity.DataFlags
        {
            internal const Data.Core.CoreDataFlags
                Phases = VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Detail1,
                Info = VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master1,
                TaskAutoNumber = VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master2,
                AccessTags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags.AccessTags,
                All = VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master | VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master1
                      | VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master2 | VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Detail1
                      | VALNOTEC.ProPricer.Data.Core.CoreDataFlags.AccessTags;
            private DataFlags () { }
        }

        #region Implementation
        /// <summary>
        /// Sends the acquire command for this proposal's id to the server through DataManager.
        /// </summary>
        private void AcquireExclusiveAccess()
        {
            DataManager.ExecuteServerCommand(new Data.Core.ServerCommand.AcquireProposalExclusiveAccess(id));
        }
        /// <summary>
        /// Counterpart of AcquireExclusiveAccess: sends the release command for the same id.
        /// </summary>
        private void ReleaseExclusiveAccess()
        {
            DataManager.ExecuteServerCommand(new Data.Core.ServerCommand.ReleaseProposalExclusiveAccess(id));
        }
        /// <summary>
        /// Returns at once when the state is unchanged. Whether the proposal was open is read
        /// before UnloadContent, so that content can be reopened under the new locked state, and
        /// ContentChanged is raised once at the end.
        /// </summary>
        internal void UpdateLockedState(bool value)
        {
            if (Locked == value)
                return;
            var opened = IsOpened();
            UnloadContent();
            UpdateLockedStateCore(value);
            if (opened)
                OnOpen();
            ContentChanged();
        }
        #endregion

        #region IComponentContext/IFolderItem

        #region ProjectItem
        public bool IsProjectItem => parentProjectItem != null;
        public ProjectItem ParentProjectItem => parentProjectItem;
        public Project ParentProject => parentProjectItem?.Parent;
        /// <summary>
        /// A proposal can only move between projects through null: passing a project while another
        /// is assigned throws. Because equal values return early, reaching the null branch means
        /// ParentProject was set, so parentProjectItem is non-null when Delete is called. The early
        /// return still leaves the scope through the using block.
        /// </summary>
        public void SetParentProject(Project value, IEditClient client = null)
        {
            using (var scope = OpenAccessibleScope())
            {
                if (ParentProject == value)
                    return;
                if (value != null && ParentProject != null)
                    throw new InvalidOperationException("Project must be unasigned first");
                if (value == null)
                    parentProjectItem.Delete(client);
                else
                    value.Add(this, client);
                ContentChanged();
            }
        }
        /// <summary>
        /// Disposes the item but does not clear the parentProjectItem field itself.
        /// </summary>
        private void DetachParentProjectItem()
        {
            if (parentProjectItem == null)
                return;
            parentProjectItem.Dispose();
        }
        /// <summary>
        /// The field is assigned before the state checks, so the new link is always stored.
        /// OnChangedCore runs only when the parent workspace is not disposing, this proposal is
        /// attached, and it is not disposed, deleted, disposing, deleting or in the middle of a
        /// content change.
        /// </summary>
        internal void UpdateParentProjectItem(ProjectItem value)
        {
            if (parentProjectItem == value)
                return;
            parentProjectItem = value;
            if (Parent.StateIs(StateFlags.Disposing)
                || StateIs(StateFlags.Attached) == false
                || StateIsAnyOf(StateFlags.Disposed | StateFlags.Deleted | StateFlags.Disposing | StateFlags.Deleting
                                | StateFlags.ContentChanging))
                return;
            OnChangedCore();
        }
        /// <summary>
        /// Lets the owning collection recompute this proposal's visibility when the parent
        /// project's visibility changes.
        /// </summary>
        internal void OnParentProjectVisibleStateChanged()
        {
            parentCollection.UpdateVisibleState(this);
        }
        /// <summary>
        /// The cast expects a ProposalDataBuffer; any other buffer type throws
        /// InvalidCastException. The log location pairs the parent project, which may be null, with
        /// the buffer's parent folder.
        /// </summary>
        private protected override LogLocation GetLogLocation(BODataBuffer source)
        {
            var buffer = (Core.DataBuffers.ProposalDataBuffer)source;
            return new LogLocation(ParentProject, buffer.ParentFolder);
        }
        #endregion
        #endregion

        #region Properties/Defaults
        /// <summary>
        /// Copies the header lines from the workspace report defaults without edit or permission
        /// checks.
        /// </summary>
        public void RestoreHeaderDefaults()
        {
            RptHeadLines = ParentWorkspace.ReportDefaults.RptHeadLines;
        }
        /// <summary>
        /// Edit mode and the travel-info edit permission are checked before the buffer is touched,
        /// so a failed check leaves the settings unchanged. Rules are invalidated before
        /// ContentChanged so listeners see the reset values.
        /// </summary>
        public void ResetTravelSettings()
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                EnsureIsEditing();
                SecurityManager.DemandPermissions(SecurityTarget.Proposal_TravelInfo, PermissionSet.Edit, this);
                dataBuffer.ResetTravelSettings();
                this.InvalidateRules();
                ContentChanged();
            }
        }
        /// <summary>
        /// The ref local writes straight back into the TaskAutoNumber field. Zero means there is
        /// nothing to reset. Undo data is pushed only for a persistent proposal. The in-memory
        /// value is cleared only after Commit, so if the transaction throws, the old number stays.
        /// </summary>
        private void ResetTaskAutoNumber()
        {
            ref var number = ref TaskAutoNumber;
            if (number.Value == 0)
                return;
            using (var tr = editContext.BeginChildTransaction())
            {
                if (IsPersistent())
                    tr.Push(new TaskAutoNumberUndoCommand
                    {
                        Target = this,
                        Value = number.Value,
                    }, true);
                tr.Push(new Data.Core.Modification.AutoNumberUpdate<Proposal, DTO.ProposalData,
                    Data.Core.TaskAutoNumberDataMemberInfo>(Id, 0), this);
                tr.Commit();
                number.Value = 0;
            }
        }
        /// <summary>
        /// The first pass collects only tasks with non-zero numbers, so nothing is built or pushed
        /// when none need a reset. For example, with three tasks numbered 5, 0 and 2, two targets
        /// remain: the modification gets two (id, 0) entries, and the undo command gets the
        /// persistent ones with their old values 5 and 2.
        /// </summary>
        private void ResetTaskResourceAutoNumbers()
        {
            var targets = new DequeBuffer<Task>(0);
            foreach (var task in Tasks.items)
            {
                ref var number = ref task.ResourceAutoNumber;
                if (number.Value == 0)
                    continue;
                targets.Add(task);
            }
            if (targets.Count == 0)
                return;
            var modification = new Data.Core.Modification.AutoNumberUpdate<Task, DTO.TaskData,
                Data.Core.TaskResourceAutoNumberDataMemberInfo>();
            var undoCommand = new TaskResourceAutoNumberUndoCommand();
            modification.dataSet.EnsureCapacity(targets.Count);
            // Undo capacity is reserved only for a persistent proposal, but each task's own
            // persistence decides whether it is recorded.
            if (IsPersistent())
                undoCommand.Targets.EnsureCapacity(targets.Count);
            foreach (var task in targets)
            {
                ref var number = ref task.ResourceAutoNumber;
                if (task.IsPersistent())
                    undoCommand.Targets.Add((task, number.Value));
                modification.dataSet.Add(task.Id, 0);
            }
            using (var tr = editContext.BeginChildTransaction())
            {
                // An undo command with no targets is not pushed at all.
                if (undoCommand.Targets.Count != 0)
                    tr.Push(undoCommand, false);
                tr.Push(modification, this);
                tr.Commit();
                // As with the proposal number, task numbers are zeroed only after the commit
                // succeeds.
                foreach (var task in targets)
                {
                    ref var number = ref task.ResourceAutoNumber;
                    number.Value = 0;
                }
            }
        }
        #endregion

        #region API/Utilities

        #region Time span
        /// <summary>
        /// True when either the timescale or the fiscal offset changed in the proposal update.
        /// </summary>
        private bool ContainsTimescaleOrFiscalOffsetChange(ref UpdateInfo a) => a.timescaleChanged || a.fiscalOffsetChanged;

        internal static bool IsSummaryTask(Task task)
            => task.DataBuffer.Type == TaskType.Summary;
        /// <summary>
        /// Throws BOException when the new settings would conflict with the spread. With
        /// checkSpread and a defined timescale-bound period, any timescale change is rejected, and
        /// the constraining period converted to the new info must still include the bound period. A
        /// fiscal offset change also requires a discrete spread's explicit period, once converted,
        /// to include the actual range combined with the buffer's periods.
        /// </summary>
        private void ValidateUpdatedData(SpreadInfo spread, bool checkSpread, bool checkFYFactors, ref UpdateInfo a)
        {
            if (checkSpread)
            {
                var csbPeriod = spread.GetTimescaleBoundPeriodRange();
                if (csbPeriod.IsDefined)
                {
                    if (a.timescaleChanged)
                        throw new BOException(this, BOExceptionMessage.Proposal_Timescale_Input);
                    var constraining = a.newInfo.Convert(spread.ConstrainingPeriod);
                    if (!constraining.Includes(csbPeriod))
                        throw new BOException(this, BOExceptionMessage.Proposal_Timescale_Input);

                    if (a.fiscalOffsetChanged)
                    {
                        var buffer = spread.GetBuffer();
                        if (buffer.Method.IsDiscrete())
                        {
                            var period = buffer.Period;
                            if (period.HasDuration)
                            {
                                var a1 = spread.GetActualPeriodRangeInternal();
                                var actual = a1.Combine(buffer.periods.Period);
                                period = a.newInfo.Convert(period);
                                if (period.Includes(actual) == false)
                                    throw new BOException(this,
                                        BOExceptionMessage.Proposal_FiscalOffset_DiscreteSpreadExplicitPeriod);
                            }
                        }
                    }
                }
            }

            // Fiscal-year factors are checked only for spreads that support fiscal years and
            // actually hold factors. The spread period is converted to months, shifted by the new
            // fiscal offset and widened to years. Each factor's year must fall within those years.
            if (checkFYFactors && spread.SupportsFiscalYears())
            {
                var fyFactors = spread.GetFiscalYearFactors();
                if (fyFactors.ContainsFactors)
                {
                    if (a.fiscalYearFactorsUnsupported)
                        throw new BOException(this, BOExceptionMessage.Proposal_FiscalInfo_Factors);
                    var period = spread.Period;
                    period = period.ConvertTo(TimeUnit.Month);
                    period = period.Shift(a.newInfo.FiscalYear.Offset);
                    var years = period.ConvertTo(TimeUnit.Year);
                    foreach (var pair in fyFactors)
                    {
                        var frame = TimeFrame.FromYear(pair.Key);
                        if (years.Includes(frame) == false)
                            throw new BOException(this, BOExceptionMessage.Proposal_FiscalInfo_FactorsOutside);
                    }
                }
            }
        }

        //Helpers
        private bool ContainsFiscalYearOrTimescaleChange(ref SpreadUpdateInfo a)
        {
            // Both operands are plain bools, so the non-short-circuit | gives the same result as
            // ||.
            return a.timescaleChanged | a.fiscalOffsetChanged;
        }
        /// <summary>
        /// Does nothing without allocations or without a timescale or fiscal offset change.
        /// Otherwise every item spread in every allocation is invalidated.
        /// </summary>
        private void UpdateResourceSpreads(ref SpreadUpdateInfo a)
        {
            if (resourceAllocations == null || ContainsFiscalYearOrTimescaleChange(ref a) == false)
                return;
            foreach (var allocation in resourceAllocations.items)
            {
                foreach (var item in allocation.items.items)
                    item.Spread.Invalidate(false);
            }
        }
        /// <summary>
        /// Each helper applies its own guards. Only the material helper takes no update info, so
        /// material spreads are invalidated on every call, even without a timescale or fiscal
        /// change.
        /// </summary>
        private void UpdateTaskSpreads(ref SpreadUpdateInfo a)
        {
            if (tasks == null)
                return;
            foreach (var task in tasks.items)
            {
                UpdateTaskResourceSpread(task, ref a);
                UpdateTaskResourceComponentSpreads(task, ref a);
                UpdateTaskTravelSpreads(task, ref a);
                UpdateTaskResourceGroupSpreads(task, ref a);
                UpdateTaskResourceSetSpreads(task, ref a);
                UpdateTaskFormulaSpreads(task, ref a);
                UpdateTaskMaterialSpreads(task);
            }
        }
        /// <summary>
        /// Same test as IsSummaryTask: the buffer's task type is Summary.
        /// </summary>
        internal static bool IsSummary(Task task)
            => task.DataBuffer.Type == TaskType.Summary;
        /// <summary>
        /// Summary tasks are skipped. Each resource has both its units and equivalent-heads spreads
        /// invalidated.
        /// </summary>
        private void UpdateTaskResourceSpread(Task task, ref SpreadUpdateInfo a)
        {
            if (IsSummary(task) || task.resources == null || ContainsFiscalYearOrTimescaleChange(ref a) == false)
                return;
            foreach (var item in task.resources.items)
                InvalidateSpreads(item);
        }
        /// <summary>
        /// Reaches resource components through activities and skips activities without resources.
        /// </summary>
        private void UpdateTaskResourceComponentSpreads(Task task, ref SpreadUpdateInfo a)
        {
            if (IsSummary(task) || task.activities == null || ContainsFiscalYearOrTimescaleChange(ref a) == false)
                return;
            foreach (var item in task.activities.items)
            {
                if (item.resources == null)
                    continue;
                foreach (var component in item.resources.items)
                    InvalidateSpreads(component);
            }
        }
        /// <summary>
        /// Invalidates the travel's own spread and then each expense's spreads. The null guard
        /// reads the travels field, while the loop goes through the Travels property.
        /// </summary>
        private void UpdateTaskTravelSpreads(Task task, ref SpreadUpdateInfo a)
        {
            if (IsSummary(task) || task.travels == null || ContainsFiscalYearOrTimescaleChange(ref a) == false)
                return;
            foreach (var item in task.Travels.items)
            {
                item.Spread.Invalidate(false);
                if (item.expenses == null)
                    continue;
                foreach (var component in item.expenses.items)
                    component.InvalidateSpreads();
            }
        }
        /// <summary>
        /// Unlike the other task helpers, this one does not skip summary tasks. Each group's base
        /// filter period is normalized before its derivative resource spreads are invalidated.
        /// </summary>
        private void UpdateTaskResourceGroupSpreads(Task task, ref SpreadUpdateInfo a)
        {
            if (task.resourceGroups == null || ContainsFiscalYearOrTimescaleChange(ref a) == false)
                return;
            foreach (var item in task.resourceGroups.items)
            {
                NormalizePeriod(ref item.BaseFilterPeriodInternal, ref a);
                if (item.derivativeResources == null)
                    continue;
                foreach (var component in item.derivativeResources.items)
                    component.Spread.Invalidate(false);
            }
        }
        /// <summary>
        /// Summary tasks are skipped. The nested set walk is shared with other callers through the
        /// static helper.
        /// </summary>
        private void UpdateTaskResourceSetSpreads(Task task, ref SpreadUpdateInfo a)
        {
            if (IsSummary(task) || ContainsFiscalYearOrTimescaleChange(ref a) == false)
                return;
            UpdateAssignmentResourceSetSpreads(task.resourceSets);
        }
        /// <summary>
        /// Walks nested resource sets recursively, so the recursion depth equals the nesting depth.
        /// Each assignment's own spread goes first, then its resources, then its child sets.
        /// </summary>
        internal static void UpdateAssignmentResourceSetSpreads(ResourceSetAssignmentCollection resourceSets)
        {
            if (resourceSets == null)
                return;
            foreach (var assignment in resourceSets.items)
            {
                assignment.Spread.Invalidate(false);
                if (assignment.resources != null)
                {
                    foreach (ResourceSetAssignmentResource item in assignment.resources.items)
                        item.InvalidateSpread();
                }
                UpdateAssignmentResourceSetSpreads(assignment.resourceSets);
            }
        }
        /// <summary>
        /// Only formulas with resources are visited. Each resource has its units and
        /// equivalent-heads spreads invalidated.
        /// </summary>
        private void UpdateTaskFormulaSpreads(Task task, ref SpreadUpdateInfo a)
        {
            if (IsSummary(task) || task.formulas == null || ContainsFiscalYearOrTimescaleChange(ref a) == false)
                return;
            foreach (var item in task.formulas.items)
            {
                if (item.resources == null) continue;
                foreach (var component in item.resources.items)
                    InvalidateSpreads(component);
            }
        }
        /// <summary>
        /// Invalidates the direct and distributed spreads and the resource spreads of each material
        /// assignment. It then does the same for its associated costs, skipping assignments that
        /// have none.
        /// </summary>
        internal static void UpdateTaskMaterialSpreads(Task task)
        {
            if (IsSummary(task) || task.materialAssignments == null)
                return;
            foreach (var item in task.materialAssignments.items)
            {
                item.DirectSpread.Invalidate(false);
                item.DistributedSpread.Invalidate(false);
                item.InvalidateResourceSpreads();
                if (item.associatedCosts == null)
                    continue;
                foreach (var component in item.associatedCosts.items)
                {
                    component.Spread.Invalidate(false);
                    component.InvalidateResourceSpreads();
                }
            }
        }
        /// <summary>
        /// Only an unlimited period is replaced, with one built from the current timescale. A
        /// period with limits is left as it is.
        /// </summary>
        private void NormalizePeriod(ref TimePeriod timescaledPeriod, ref SpreadUpdateInfo a)
        {
            if (timescaledPeriod.HasLimits == false)
                timescaledPeriod = new TimePeriod(TimescaleInternal);
        }
        /// <summary>
        /// Invalidates both spreads a resource container holds, with the same false argument used
        /// throughout this file.
        /// </summary>
        internal static void InvalidateSpreads(IResourceSpreadContainer target)
        {
            target.UnitsSpread.Invalidate(false);
            target.EquivalentHeadsSpread.Invalidate(false);
        }
        internal static void InvalidateSpread(SpreadInfo spread)
        {
            spread.Invalidate(false);
        }
        #endregion

        #region Three point estimates

        /// <summary>
        /// Looks up the match once and caches it in the info struct. Later calls with the same
        /// struct return the cached provider, even when the first lookup found nothing.
        /// </summary>
        private ThreePointEstimate GetMatchingThreePointEstimate(ref FindMatchingInfo a)
        {
            if (a.providerValid == false)
            {
                a.provider = ThreePointEstimates.FindMatchingInternal(a.target);
                a.providerValid = true;
            }
            return a.provider;
        }
        #endregion
        #endregion
    }
}
