using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Represents repository supporting CRUD operations over Workflow StepAssignments.
    /// </summary>
    public class WorkflowStepAssignmentRepository : BaseContextProvider, IWorkflowStepAssignmentRepository
    {
        /// <summary>
        /// Construct this repository object using database context.
        /// </summary>
        /// <param name="context">Database context based on which this repository functions.</param>
        public WorkflowStepAssignmentRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Returns the workflow step task assignment with the input source id.
        /// </summary>
        /// <param name="source">Identifier of the object to restore.</param>
        /// <param name="type">Workflow assignment type.</param>
        /// <returns>The found assignment if any; otherwise, null.</returns>
        public async Task<WorkflowStepAssignment> FindBySourceIdAsync(EntityId source, WorkflowLinkType type)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Null is returned when neither a stored row nor a pending added entry exists for the
            // source.
            var data = await GetStepAssignmentSnapshot(source, type);
            if (data is null)
            {
                return null;
            }

            return WorkflowStepAssignment.Factory.CreateFrom(data);
        }

        /// <summary>
        /// Returns collection of workflow step task assignments by the specified sources.
        /// </summary>
        /// <param name="sources">Sources to get the task assignments for.</param>
        /// <param name="type">Workflow assignment type.</param>
        /// <returns>Collection of the found assignments if any; otherwise, null.</returns>
        public async Task<IEnumerable<WorkflowStepAssignment>> FindBySourcesAsync(IEnumerable<EntityId> sources, WorkflowLinkType type)
        {
            if (sources == null)
            {
                throw new ArgumentNullException(nameof(sources));
            }

            // The helper always returns a list, so this path yields an empty collection rather
            // than null when nothing matches.
            var data = await GetStepAssignmentSnapshotsBySources(sources, type);
            if (data is null)
            {
                return null;
            }

            // Select is deferred, so domain objects are created each time the result is
            // enumerated.
            return data.Select(snapshot => WorkflowStepAssignment.Factory.CreateFrom(snapshot));
        }

        /// <summary>
        /// Method returns list of ProposalStepTaskAssignment filtered by Workflow Proposal id.
        /// </summary>
        /// <param name="proposal">Identifier of Proposal to which returned Assignment are related.</param>
        /// <param name="type">Workflow assignment type.</param>
        /// <returns>list of found WorkflowStepAssignment objects restored from database.</returns>
        public async Task<IEnumerable<WorkflowStepAssignment>> FindByProposalAsync(EntityId proposal, WorkflowLinkType type)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // An unsupported type throws InvalidOperationException from the helper.
            var dataQuery = await GetStepAssignmentSnapshots(proposal, type);
            return dataQuery.Select(snapshot => WorkflowStepAssignment.Factory.CreateFrom(snapshot));
        }

        /// <summary>
        /// Creates a new instance of ProposalStepTaskAssignment in database.
        /// </summary>
        /// <param name="stepAssignment">StepAssignment to create in database.</param>
        public void Create(WorkflowStepAssignment stepAssignment)
        {
            if (stepAssignment == null)
            {
                throw new ArgumentNullException(nameof(stepAssignment));
            }

            // Price booking schedule assignments and task assignments are kept in separate sets;
            // any type other than PBS is written to the task set.
            if (stepAssignment.AssignmentType == WorkflowLinkType.PBS)
            {
                // Add only marks the entity as Added; nothing is written until the context is
                // saved, and until then lookups by source find it through the change tracker.
                this.Context.WorkflowStepPBSAssignmentSet.Add(DataHelper.GetPBSData(stepAssignment.GetSnapshot()));
            }
            else
            {
                this.Context.WorkflowStepTaskAssignmentSet.Add(DataHelper.GetTaskData(stepAssignment.GetSnapshot()));
            }
        }

        /// <summary>
        /// Updates existing instance of ProposalStepTaskAssignment in database.
        /// </summary>
        /// <param name="stepAssignment">StepAssignment to update.</param>
        public void Update(WorkflowStepAssignment stepAssignment)
        {
            if (stepAssignment == null)
            {
                throw new ArgumentNullException(nameof(stepAssignment));
            }

            // Update routes by type; each private helper re-checks the type and throws
            // InvalidOperationException on a mismatch.
            if (stepAssignment.AssignmentType == WorkflowLinkType.PBS)
            {
                UpdatePBSAssignment(stepAssignment);
            }
            else
            {
                UpdateTaskAssignment(stepAssignment);
            }
        }

        /// <summary>
        /// Deletes StepAssignments from database, using DbContext. 
        /// </summary>
        /// <param name="assignments">Collection of StepAssignments object to delete.</param>
        public void Delete(IEnumerable<WorkflowStepAssignment> assignments)
        {
            if (assignments == null)
            {
                throw new ArgumentNullException(nameof(assignments));
            }

            // An empty collection returns early, before First is called, because First would throw
            // on an empty sequence.
            if (assignments.Count() == 0)
            {
                return;
            }

            // Ids are materialized to a list so the Contains filter below translates to an IN
            // clause rather than re-enumerating the caller's sequence.
            var ids = assignments.Select(a => a.Id.Value).ToList();
            // The table is chosen from the first assignment only, so every assignment in the
            // collection is expected to share its type. Ids absent from the chosen table are
            // silently ignored, and any type other than the two handled deletes nothing.
            if (assignments.First().AssignmentType == WorkflowLinkType.PBS)
            {
                // Rows are loaded before RemoveRange because EF needs tracked entities to mark
                // them deleted; the removal takes effect only when the context is saved.
                var pbsData = this.Context.WorkflowStepPBSAssignmentSet.Where(a => ids.Contains(a.Id)).ToList();
                this.Context.WorkflowStepPBSAssignmentSet.RemoveRange(pbsData);
            }
            else if (assignments.First().AssignmentType == WorkflowLinkType.Task)
            {
                var taskData = this.Context.WorkflowStepTaskAssignmentSet.Where(a => ids.Contains(a.Id)).ToList();
                this.Context.WorkflowStepTaskAssignmentSet.RemoveRange(taskData);
            }
        }

        /// <summary>
        /// Only called from Update for PBS assignments; Single throws when no
        /// stored or tracked row has the assignment id, so an update never inserts a missing row.
        /// </summary>
        private void UpdatePBSAssignment(WorkflowStepAssignment stepAssignment)
        {
            if (stepAssignment is null)
            {
                throw new ArgumentNullException(nameof(stepAssignment));
            }

            if (stepAssignment.AssignmentType != WorkflowLinkType.PBS)
            {
                throw new InvalidOperationException();
            }

            // Mapping onto the tracked entity lets change tracking detect the modified values on
            // the next save, without an explicit Update call.
            var assignment = this.Context.WorkflowStepPBSAssignmentSet.Single(w => w.Id == stepAssignment.Id.Value);

            var data = stepAssignment.GetSnapshot();
            DataHelper.Map(assignment, data);
        }

        private void UpdateTaskAssignment(WorkflowStepAssignment stepAssignment)
        {
            if (stepAssignment is null)
            {
                throw new ArgumentNullException(nameof(stepAssignment));
            }

            if (stepAssignment.AssignmentType != WorkflowLinkType.Task)
            {
                throw new InvalidOperationException();
            }

            // Same rule as the price booking schedule path: Single throws if the id matches no row
            // or more than one.
            var assignment = this.Context.WorkflowStepTaskAssignmentSet.Single(w => w.Id == stepAssignment.Id.Value);

            var data = stepAssignment.GetSnapshot();
            DataHelper.Map(assignment, data);
        }

        private async Task<WorkflowStepAssignmentSnapshot> GetStepAssignmentSnapshot(EntityId source, WorkflowLinkType type)
        {
            WorkflowStepAssignmentSnapshot data = null;
            switch (type)
            {
                case WorkflowLinkType.PBS:
                    {
                        // FirstOrDefaultAsync returns an arbitrary match if several rows share the
                        // source id, so one assignment per source and type is assumed.
                        var pbsDto = await this.Context.WorkflowStepPBSAssignmentSet.FirstOrDefaultAsync(t => t.SourceId == source.Value);
                        if (pbsDto == null)
                        {
                            // Fallback to entries added in this context but not yet saved, so an
                            // assignment created earlier in the same unit of work is found before
                            // SaveChanges. The database result wins when both exist.
                            pbsDto = this.Context.ChangeTracker.Entries<WorkflowStepPBSAssignmentData>()
                                .FirstOrDefault(e => e.State == EntityState.Added && e.Entity.SourceId == source.Value)?.Entity;
                        }

                        if (pbsDto != null)
                        {
                            data = DataHelper.GetSnapshot(pbsDto);
                        }
                        break;
                    }
                case WorkflowLinkType.Task:
                    {
                        var taskDto = await this.Context.WorkflowStepTaskAssignmentSet.FirstOrDefaultAsync(t => t.SourceId == source.Value);
                        if (taskDto == null)
                        {
                            taskDto = this.Context.ChangeTracker.Entries<WorkflowStepTaskAssignmentData>()
                                .FirstOrDefault(e => e.State == EntityState.Added && e.Entity.SourceId == source.Value)?.Entity;
                        }

                        if (taskDto != null)
                        {
                            data = DataHelper.GetSnapshot(taskDto);
                        }
                        break;
                    }
                // Only PBS and Task are supported; any other link type throws.
                default:
                    throw new InvalidOperationException();
            }
            return data;
        }

        private async Task<IEnumerable<WorkflowStepAssignmentSnapshot>> GetStepAssignmentSnapshotsBySources(IEnumerable<EntityId> sources, WorkflowLinkType type)
        {
            var listSnapshots = new List<WorkflowStepAssignmentSnapshot>();
            // Converted to an array so EF can translate Contains into an IN clause; an empty
            // sources collection matches nothing.
            var ids = sources.Select(s => s.Value).ToArray();

            switch (type)
            {
                case WorkflowLinkType.PBS:
                {
                    var dataQuery = await this.Context.WorkflowStepPBSAssignmentSet.Where(t => ids.Contains(t.SourceId)).ToListAsync();                    
                    {
                        // Tracked-but-unsaved entries are added for every source that has no
                        // stored row; a stored row wins when both exist for the same source.
                        var storedSources = dataQuery.Select(d => d.SourceId).ToList();
                        dataQuery.AddRange(this.Context.ChangeTracker.Entries<WorkflowStepPBSAssignmentData>()
                            .Where(e => e.State == EntityState.Added && ids.Contains(e.Entity.SourceId) && !storedSources.Contains(e.Entity.SourceId)).Select(e => e.Entity).ToList());
                    }
                    if (dataQuery != null)
                    {
                        listSnapshots = dataQuery.Select(pbsDto => DataHelper.GetSnapshot(pbsDto)).ToList();
                    }                    
                    break;
                }
                case WorkflowLinkType.Task:
                {
                    var dataQuery = await this.Context.WorkflowStepTaskAssignmentSet.Where(t => ids.Contains(t.SourceId)).ToListAsync();
                    {
                        var storedSources = dataQuery.Select(d => d.SourceId).ToList();
                        dataQuery.AddRange(this.Context.ChangeTracker.Entries<WorkflowStepTaskAssignmentData>()
                            .Where(e => e.State == EntityState.Added && ids.Contains(e.Entity.SourceId) && !storedSources.Contains(e.Entity.SourceId)).Select(e => e.Entity).ToList());
                    }
                    if (dataQuery != null)
                    {
                        listSnapshots = dataQuery.Select(taskDto => DataHelper.GetSnapshot(taskDto)).ToList();
                    }                    
                    break;
                }
                default:
                    throw new InvalidOperationException();
            }
            return listSnapshots;
        }

        private async Task<IEnumerable<WorkflowStepAssignmentSnapshot>> GetStepAssignmentSnapshots(EntityId proposal, WorkflowLinkType type)
        {
            var snapshots = new List<WorkflowStepAssignmentSnapshot>();

            switch (type)
            {
                case WorkflowLinkType.PBS:
                {
                    // Includes load the step and its workflow so the filter on the workflow's
                    // ProposalId can be translated; entries pending in the session are not
                    // searched here.
                    var pbs = await this.Context.WorkflowStepPBSAssignmentSet
                        .Include(w => w.CurrentStep)
                        .ThenInclude(s => s.Workflow)
                        .Where(t => t.CurrentStep.Workflow.ProposalId == proposal.Value).ToListAsync();
                    // ToListAsync never returns null, so an unmatched proposal yields an empty
                    // collection.
                    if (pbs != null)
                    {
                        snapshots = pbs.Select(pbsDto => DataHelper.GetSnapshot(pbsDto)).ToList();
                    }
                    break;
                }
                case WorkflowLinkType.Task:
                {
                    var tasks = await this.Context.WorkflowStepTaskAssignmentSet
                        .Include(w => w.CurrentStep)
                        .ThenInclude(s => s.Workflow)
                        .Where(t => t.CurrentStep.Workflow.ProposalId == proposal.Value).ToListAsync();
                    if (tasks != null)
                    {
                        snapshots = tasks.Select(taskDto => DataHelper.GetSnapshot(taskDto)).ToList();
                    }
                    break;
                }
                default:
                    throw new InvalidOperationException();
            }

            return snapshots;
        }
    }
}
