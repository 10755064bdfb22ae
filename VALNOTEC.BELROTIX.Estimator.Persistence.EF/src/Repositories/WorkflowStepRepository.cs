/*
 * Loads and stores workflow steps through the EF Core context inherited from BaseContextProvider,
 * turning each data row into a domain WorkflowStep via its snapshot and WorkflowStep.Factory. Read
 * methods query WorkflowStepSet, eager-loading the parent workflow and, in most queries, the
 * associated users, and return null or an empty list when nothing matches. Create, Update and
 * DeleteAsync only change entities in the context and none calls SaveChanges, so their changes
 * persist only when the caller saves the shared context.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using DataModel;
    using Domain.Workflow.Model;
    using Microsoft.EntityFrameworkCore;
    using SharedKernel.ValueObjects;

    public class WorkflowStepRepository : BaseContextProvider, IWorkflowStepRepository
    {
        public WorkflowStepRepository(EstimatorDatabaseContext context)
            : base(context) {}

        public async Task<WorkflowStep> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // Associated users are loaded here so the snapshot built from the row carries them;
            // SingleOrDefaultAsync throws if more than one row matches.
            var dto = await
                Context
                    .WorkflowStepSet
                    .Include(w => w.Workflow)
                    .Include(w => w.WorkflowStepAssociatedUsers)
                    .SingleOrDefaultAsync(w => w.Id == id.Value);
            
            if (dto == null)
            {
                return null;
            }

            return WorkflowStep.Factory.CreateFrom(dto.GetSnapshot());
        }

        public async Task<WorkflowStep> FindByNameAsync(EntityId workflow, StandardName stepName)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }
            if (stepName == null)
            {
                throw new ArgumentNullException(nameof(stepName));
            }

            // This query does not include associated users, and it compares the name as given,
            // unlike the upper-cased comparison in ExistsAsync.
            var dto = await
                Context.WorkflowStepSet.Include(w => w.Workflow).SingleOrDefaultAsync(
                    w => w.WorkflowId == workflow.Value && w.Name == stepName.Value);
            
            if (dto == null)
            {
                return null;
            }

            return WorkflowStep.Factory.CreateFrom(dto.GetSnapshot());
        }

        public async Task<WorkflowStep> FindByPositionAsync(EntityId workflow, int stepNumber)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }

            // SingleOrDefaultAsync throws if two steps of the same workflow share the requested
            // position, so positions must be unique within a workflow.
            var dto = await
                Context
                    .WorkflowStepSet
                    .Include(w => w.Workflow)
                    .Include(w => w.WorkflowStepAssociatedUsers)
                    .SingleOrDefaultAsync(w => w.WorkflowId == workflow.Value && w.Position == stepNumber);
            
            if (dto == null)
            {
                return null;
            }

            return WorkflowStep.Factory.CreateFrom(dto.GetSnapshot());
        }

        public async Task<WorkflowStep> FindLastAsync(EntityId workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }

            // All steps of the workflow are loaded into memory before ordering, then the highest
            // Position wins; for positions 1, 2 and 3 the step at 3 is returned, and an empty
            // workflow yields null.
            var dto = (await
                    Context.WorkflowStepSet.Include(w => w.Workflow).Where(w => w.WorkflowId == workflow.Value).ToListAsync())
                    .OrderByDescending(w => w.Position).FirstOrDefault();
            
            if (dto == null)
            {
                return null;
            }

            return WorkflowStep.Factory.CreateFrom(dto.GetSnapshot());
        }

        public async Task<IEnumerable<WorkflowStep>> FindAllAsync(EntityId workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }

            var dtos = await
                Context
                    .WorkflowStepSet
                    .Include(w => w.Workflow)
                    .Include(w => w.WorkflowStepAssociatedUsers)
                    .Where(w => w.WorkflowId == workflow.Value)
                    .ToListAsync();
            
            if (dtos.Count == 0)
            {
                return new List<WorkflowStep>();
            }

            // Select is deferred, so each enumeration of the result builds new WorkflowStep
            // instances from the loaded rows.
            return dtos.Select(dto => WorkflowStep.Factory.CreateFrom(dto.GetSnapshot()));
        }

        public async Task<IEnumerable<WorkflowStep>> FindAllByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            // Filtering goes through the parent workflow's ProposalId, so steps from every
            // workflow of the proposal are returned together.
            var dtos = await
                Context
                    .WorkflowStepSet
                    .Include(w => w.Workflow)
                    .Include(w => w.WorkflowStepAssociatedUsers)
                    .Where(w => w.Workflow.ProposalId == proposalId.Value)
                    .ToListAsync();
            
            if (dtos.Count == 0)
            {
                return new List<WorkflowStep>();
            }

            return dtos.Select(dto => WorkflowStep.Factory.CreateFrom(dto.GetSnapshot()));
        }

        public async Task<bool> ExistsAsync(EntityId workflow, StandardName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Both sides are upper-cased, so "Review" and "REVIEW" count as the same name within a
            // workflow.
            return await Context.WorkflowStepSet.AnyAsync(w => w.WorkflowId == workflow.Value && w.Name.ToUpper() == name.Value.ToUpper());
        }

        public async Task<int> CountAsync(EntityId workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }

            return await Context.WorkflowStepSet.Where(w => w.WorkflowId == workflow.Value).CountAsync();
        }

        public void Create(WorkflowStep step)
        {
            if (step == null)
            {
                throw new ArgumentNullException(nameof(step));
            }
            // The data entity from the step's snapshot is only added to the context; the insert
            // happens when the context is saved.
            Context.WorkflowStepSet.Add(step.GetSnapshot().GetData());
        }

        public void Update(WorkflowStep step)
        {
            if (step == null)
            {
                throw new ArgumentNullException(nameof(step));
            }
            // Single throws if no row has the step's id, so Update requires a step that already
            // exists in the database.
            var data = Context.WorkflowStepSet.Single(a => a.Id == step.Id.Value);
            // Copying the snapshot onto the tracked entity lets change tracking record the
            // modified values for the next save.
            data.Map(step.GetSnapshot());
        }

        public async Task DeleteAsync(IEnumerable<WorkflowStep> steps)
        {
            if (steps == null)
            {
                throw new ArgumentNullException(nameof(steps));
            }
            // An empty sequence returns early without touching the database.
            if (steps.Count() == 0)
            {
                return;
            }
            var ids = steps.Select(s => s.Id.Value);
            // Only rows whose id matches one of the given steps are fetched and removed; steps
            // with no matching row are ignored.
            var data =
                await Context
                    .WorkflowStepSet
                    .Where(s => ids.Any(id => id == s.Id))
                    .ToArrayAsync();
            Context.WorkflowStepSet.RemoveRange(data);
        }
    }
}
