/*
 * Reads and writes workflow step overrides for one database context, using one of two EF Core
 * tables: one for PBS-linked overrides and one for task-linked overrides, chosen by the
 * WorkflowLinkType. Public finders validate their key, call a private query helper that loads
 * matching rows with their associated users, turn each row into a snapshot, and rebuild domain
 * objects through WorkflowStepOverride.Factory. Create, update and delete change the tracked
 * entities of the shared Context and leave saving to the caller. Updates first remove
 * associated-user rows missing from the new snapshot, then copy the snapshot onto the tracked row
 * through DataHelper.Map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Every operation works on the Context inherited from BaseContextProvider, so reads see
    /// entities already tracked there and writes are visible to any other code that uses the same
    /// context.
    /// </summary>
    public class WorkflowStepOverrideRepository : BaseContextProvider, IWorkflowStepOverrideRepository
    {
        public WorkflowStepOverrideRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Returns null when no row has both the given step and source; only source is checked for
        /// null here, and a type other than PBS or Task throws from the query helper.
        /// </summary>
        public async Task<WorkflowStepOverride> FindBySourceAsync(EntityId step, EntityId source, WorkflowLinkType type)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            var snapshot = await this.GetOverrideSnapshot(step, source, type);
            // A missing row yields null instead of an empty object, so callers must test the
            // result before using it.
            return snapshot == null
                ? null
                : WorkflowStepOverride.Factory.CreateFrom(snapshot);
        }

        public async Task<IEnumerable<WorkflowStepOverride>> FindAllBySourceAsync(EntityId source, WorkflowLinkType type)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            var snapshots = await this.GetOverrideSnapshots(source, type);
            // Select is deferred over an already materialized list, so no further database query
            // runs, but CreateFrom runs again each time the returned sequence is enumerated.
            return snapshots.Select(snapshot => WorkflowStepOverride.Factory.CreateFrom(snapshot));
        }

        public async Task<IEnumerable<WorkflowStepOverride>> FindAllByProposalAsync(
            EntityId proposal,
            WorkflowLinkType type)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException("proposal");
            }

            // Unlike the lookup by source, this path has no change-tracker fallback, so overrides
            // added but not yet saved are not returned.
            var snapshots = await this.GetOverrideSnapshotsByProposal(proposal, type);
            return snapshots.Select(snapshot => WorkflowStepOverride.Factory.CreateFrom(snapshot));
        }

        public async Task<IEnumerable<WorkflowStepOverride>> FindAllByStepAsync(
            EntityId step,
            WorkflowLinkType type)
        {
            if (step == null)
            {
                throw new ArgumentNullException("step");
            }

            // This also reads only saved rows, so staged additions for the step are missing from
            // the result.
            var snapshots = await this.GetOverrideSnapshotsByStep(step, type);
            return snapshots.Select(snapshot => WorkflowStepOverride.Factory.CreateFrom(snapshot));
        }

        public async Task CreateAsync(WorkflowStepOverride stepOverride)
        {
            if (stepOverride == null)
                throw new ArgumentNullException("stepOverride");

            // Any type other than PBS is stored as a task override. Like the other writes
            // here, this only stages the change in the context, and the caller must save it.
            if (stepOverride.Type == WorkflowLinkType.PBS)
                await Context.WorkflowStepPBSOverrideSet.AddAsync(stepOverride.GetSnapshot().GetPBSData());
            else
                await Context.WorkflowStepTaskOverrideSet.AddAsync(stepOverride.GetSnapshot().GetTaskData());
        }

        public async Task UpdateAsync(WorkflowStepOverride stepOverride)
        {
            if (stepOverride == null)
                throw new ArgumentNullException("stepOverride");

            // Any type other than PBS goes to the task path, which throws
            // InvalidOperationException unless the type is Task.
            if (stepOverride.Type == WorkflowLinkType.PBS)
                await this.UpdatePBSOverrideAsync(stepOverride);
            else
                await this.UpdateTaskOverrideAsync(stepOverride);
        }

        /// <summary>
        /// SingleOrDefaultAsync matches on the override's Id and throws if more than one row in the
        /// chosen table has that Id.
        /// </summary>
        public async Task DeleteAsync(WorkflowStepOverride stepOverride)
        {
            if (stepOverride == null)
                throw new ArgumentNullException("stepOverride");

            if (stepOverride.Type == WorkflowLinkType.PBS)
            {
                var pbsOverride = await this.Context.WorkflowStepPBSOverrideSet.SingleOrDefaultAsync(a => a.Id == stepOverride.Id.Value);
                // Remove marks the loaded entity as Deleted in the context; the row stays in the
                // database until the context is saved.
                Context.WorkflowStepPBSOverrideSet.Remove(pbsOverride);
            }
            else
            {
                var taskOverride = await this.Context.WorkflowStepTaskOverrideSet.SingleOrDefaultAsync(a => a.Id == stepOverride.Id.Value);
                Context.WorkflowStepTaskOverrideSet.Remove(taskOverride);
            }
        }

        /// <summary>
        /// Removes a batch of overrides with a single query against one table instead of one lookup
        /// per item.
        /// </summary>
        public async Task DeleteAsync(IEnumerable<WorkflowStepOverride> stepOverrides)
        {
            if (stepOverrides == null)
            {
                throw new ArgumentNullException("stepOverrides");
            }

            // An empty sequence returns at once, so no query is run and nothing is marked for
            // deletion.
            if (stepOverrides.Count() == 0)
            {
                return;
            }

            // The first element's type picks the table for the whole batch, so every Id is
            // searched in that one table.
            var first = stepOverrides.First();
            // The Ids go into an array so that Contains can be translated into a single SQL IN
            // filter.
            var ids = stepOverrides.Select(s => s.Id.Value).ToArray();
            if (first.Type == WorkflowLinkType.PBS)
            {
                // Ids with no matching row are skipped, because only rows actually found are
                // passed to RemoveRange.
                var pbsOverrides = await this.Context.WorkflowStepPBSOverrideSet.Where(a => ids.Contains(a.Id)).ToArrayAsync();
                this.Context.WorkflowStepPBSOverrideSet.RemoveRange(pbsOverrides);
            }
            else
            {
                var taskOverrides = await this.Context.WorkflowStepTaskOverrideSet.Where(a => ids.Contains(a.Id)).ToArrayAsync();
                this.Context.WorkflowStepTaskOverrideSet.RemoveRange(taskOverrides);
            }
        }

        /// <summary>
        /// Loads the tracked PBS row with its associated users, deletes users no longer in the
        /// snapshot, then maps the snapshot onto the row; SingleAsync throws if no row has the
        /// override's Id.
        /// </summary>
        private async Task UpdatePBSOverrideAsync(WorkflowStepOverride stepOverride)
        {
            if (stepOverride == null)
                throw new ArgumentNullException("stepOverride");

            if (stepOverride.Type != WorkflowLinkType.PBS)
                throw new InvalidOperationException();

            // The Include is needed so that the current associated users are in memory and can be
            // compared with the snapshot.
            var pbsOverride = await this.Context.WorkflowStepPBSOverrideSet.Include(w => w.WorkflowPBSOverrideAssociatedUsers)
                .SingleAsync(w => w.Id == stepOverride.Id.Value);
            var snapshot = stepOverride.GetSnapshot();

            if (pbsOverride.WorkflowPBSOverrideAssociatedUsers != null)
            {
                // Stale users are removed before DataHelper.Map runs so the deletions are staged
                // against the collection as it was loaded.
                RemoveDeletedAssociatedUsers(pbsOverride.WorkflowPBSOverrideAssociatedUsers, snapshot.AssociatedUsers);
            }

            DataHelper.Map(pbsOverride, snapshot);
        }

        private void RemoveDeletedAssociatedUsers(
            ICollection<WorkflowPBSAssociatedUserOverrideData> pbsAssociatedUsers,
            IList<AssociatedUserSnapshot> associatedUsers)
        {
            // A row's user is kept when any snapshot user has the same User value as the row's
            // UserId; for example, rows for users A, B and C with snapshot users A and C leave
            // only B to be removed.
            var toDeleteAssociatedUsers = pbsAssociatedUsers.Where(a => !associatedUsers.Any(a2 => a2.User == a.UserId));
            Context.WorkflowPBSAssociatedUserOverrideSet.RemoveRange(toDeleteAssociatedUsers);
        }

        /// <summary>
        /// Same sequence as the PBS update, applied to the task table and its associated-user set.
        /// </summary>
        private async Task UpdateTaskOverrideAsync(WorkflowStepOverride stepOverride)
        {
            if (stepOverride == null)
                throw new ArgumentNullException("stepOverride");

            if (stepOverride.Type != WorkflowLinkType.Task)
                throw new InvalidOperationException();

            var taskOverride = await this.Context.WorkflowStepTaskOverrideSet.Include(w => w.WorkflowTaskOverrideAssociatedUsers)
                .SingleAsync(w => w.Id == stepOverride.Id.Value);
            var snapshot = stepOverride.GetSnapshot();

            if (taskOverride.WorkflowTaskOverrideAssociatedUsers != null)
            {
                RemoveDeletedAssociatedUsers(taskOverride.WorkflowTaskOverrideAssociatedUsers, snapshot.AssociatedUsers);
            }

            DataHelper.Map(taskOverride, snapshot);
        }

        private void RemoveDeletedAssociatedUsers(
            ICollection<WorkflowTaskAssociatedUserOverrideData> taskAssociatedUsers,
            IList<AssociatedUserSnapshot> associatedUsers)
        {
            // Same matching as the PBS overload: task user rows whose UserId is absent from the
            // snapshot are marked for deletion.
            var toDeleteAssociatedUsers = taskAssociatedUsers.Where(a => !associatedUsers.Any(a2 => a2.User == a.UserId));
            Context.WorkflowTaskAssociatedUserOverrideSet.RemoveRange(toDeleteAssociatedUsers);
        }

        /// <summary>
        /// Returns null when no row in the chosen table has both the step and the source.
        /// </summary>
        private async Task<WorkflowStepOverrideSnapshot> GetOverrideSnapshot(EntityId step, EntityId source, WorkflowLinkType type)
        {
            WorkflowStepOverrideSnapshot snapshot = null;

            // Only PBS and Task are supported; any other type throws
            // InvalidOperationException.
            switch (type)
            {
                case WorkflowLinkType.PBS:
                    // FirstOrDefaultAsync takes the first match, so if several rows share step and
                    // source, only one of them is returned.
                    var pbsDto = await this.Context.WorkflowStepPBSOverrideSet.Include(w => w.WorkflowPBSOverrideAssociatedUsers)
                        .FirstOrDefaultAsync(t => t.SourceId == source.Value && t.StepId == step.Value);
                    if (pbsDto != null)
                        snapshot = pbsDto.GetSnapshot();
                    break;
                case WorkflowLinkType.Task:
                    var taskSnapshot = await this.Context.WorkflowStepTaskOverrideSet.Include(w => w.WorkflowTaskOverrideAssociatedUsers)
                        .FirstOrDefaultAsync(t => t.SourceId == source.Value && t.StepId == step.Value);
                    if (taskSnapshot != null)
                        snapshot = taskSnapshot.GetSnapshot();
                    break;
                default:
                    throw new InvalidOperationException();
            }

            return snapshot;
        }

        /// <summary>
        /// Queries saved rows by source and, only if none are found, falls back to entities added
        /// to the change tracker for that source but not yet saved.
        /// </summary>
        private async Task<IEnumerable<WorkflowStepOverrideSnapshot>> GetOverrideSnapshots(EntityId source, WorkflowLinkType type)
        {
            var snapshots = new List<WorkflowStepOverrideSnapshot>();

            switch (type)
            {
                case WorkflowLinkType.PBS:
                    var pbs = await this.Context.WorkflowStepPBSOverrideSet
                        .Include(w => w.WorkflowPBSOverrideAssociatedUsers)
                        .Where(t => t.SourceId == source.Value)
                        .ToListAsync();
                    // For example, after CreateAsync stages a PBS override for source S without a
                    // save, the query finds zero rows and the tracker supplies the staged entity;
                    // if the database already holds any row for S, staged additions are not merged
                    // in.
                    if(pbs.Count == 0)
                    {
                        // Only entries in the Added state count, so tracked entities that are
                        // modified or deleted are ignored by this fallback.
                        pbs = this.Context.ChangeTracker.Entries<WorkflowStepPBSOverrideData>()
                            .Where(w => w.State == EntityState.Added && w.Entity.SourceId == source.Value)
                            .Select(w => w.Entity).ToList();
                    }
                    if (pbs != null)
                        snapshots = pbs.Select(pbsDto => pbsDto.GetSnapshot()).ToList();
                    break;
                case WorkflowLinkType.Task:
                    var task = await this.Context.WorkflowStepTaskOverrideSet
                        .Include(w => w.WorkflowTaskOverrideAssociatedUsers)
                        .Where(t => t.SourceId == source.Value)
                        .ToListAsync();
                    if (task.Count == 0)
                    {
                        // Same fallback for the task table: unsaved Added task overrides with a
                        // matching SourceId are used when the query finds none.
                        task = this.Context.ChangeTracker.Entries<WorkflowStepTaskOverrideData>()
                            .Where(w => w.State == EntityState.Added && w.Entity.SourceId == source.Value)
                            .Select(w => w.Entity).ToList();
                    }
                    if (task != null)
                        snapshots = task.Select(taskDto => taskDto.GetSnapshot()).ToList();
                    break;
                default:
                    throw new InvalidOperationException();
            }

            return snapshots;
        }

        /// <summary>
        /// Filters through the Step and its Workflow to reach ProposalId, so the Include of Step
        /// and ThenInclude of Workflow also load those entities alongside each override.
        /// </summary>
        private async Task<IEnumerable<WorkflowStepOverrideSnapshot>> GetOverrideSnapshotsByProposal(
            EntityId proposal,
            WorkflowLinkType type)
        {
            var snapshots = new List<WorkflowStepOverrideSnapshot>();

            switch (type)
            {
                case WorkflowLinkType.PBS:
                    var pbs = await this.Context.WorkflowStepPBSOverrideSet
                        .Include(w => w.WorkflowPBSOverrideAssociatedUsers)
                        .Include(w => w.Step).ThenInclude(s => s.Workflow)
                        .Where(t => t.Step.Workflow.ProposalId == proposal.Value)
                        .ToListAsync();
                    if (pbs != null)
                        snapshots = pbs.Select(pbsDto => pbsDto.GetSnapshot()).ToList();
                    break;
                case WorkflowLinkType.Task:
                    var task = await this.Context.WorkflowStepTaskOverrideSet
                        .Include(w => w.WorkflowTaskOverrideAssociatedUsers)
                        .Include(w => w.Step).ThenInclude(s => s.Workflow)
                        .Where(t => t.Step.Workflow.ProposalId == proposal.Value)
                        .ToListAsync();
                    if (task != null)
                        snapshots = task.Select(taskDto => taskDto.GetSnapshot()).ToList();
                    break;
                default:
                    throw new InvalidOperationException();
            }

            return snapshots;
        }

        /// <summary>
        /// Filters on StepId and returns an empty list when the step has no overrides of the
        /// requested type.
        /// </summary>
        private async Task<IEnumerable<WorkflowStepOverrideSnapshot>> GetOverrideSnapshotsByStep(
            EntityId step,
            WorkflowLinkType type)
        {
            var snapshots = new List<WorkflowStepOverrideSnapshot>();

            switch (type)
            {
                case WorkflowLinkType.PBS:
                    var pbs = await this.Context.WorkflowStepPBSOverrideSet
                        .Include(w => w.WorkflowPBSOverrideAssociatedUsers)
                        .Where(t => t.StepId == step.Value)
                        .ToListAsync();
                    if (pbs != null)
                        snapshots = pbs.Select(pbsDto => pbsDto.GetSnapshot()).ToList();
                    break;
                case WorkflowLinkType.Task:
                    var task = await this.Context.WorkflowStepTaskOverrideSet
                        .Include(w => w.WorkflowTaskOverrideAssociatedUsers)
                        .Where(t => t.StepId == step.Value)
                        .ToListAsync();
                    if (task != null)
                        snapshots = task.Select(taskDto => taskDto.GetSnapshot()).ToList();
                    break;
                default:
                    throw new InvalidOperationException();
            }

            return snapshots;
        }
    }
}
