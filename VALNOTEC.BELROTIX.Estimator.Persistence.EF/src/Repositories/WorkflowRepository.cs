/*
 * Maps workflow domain objects to and from EF Core data rows in the shared database context. Reads
 * load a row with its admins, turn it into a snapshot and rebuild the domain object through the
 * factory. Writes go the other way, turning the workflow's snapshot into data and staging it in
 * the context. These methods never call SaveChanges, so they only change tracked state.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using Domain.Workflow.Model;
    using System;
    using Microsoft.EntityFrameworkCore;
    using System.Linq;
    using System.Threading.Tasks;
    using SharedKernel.ValueObjects;
    using DataModel;

    public class WorkflowRepository : BaseContextProvider, IWorkflowRepository
    {
        public WorkflowRepository(EstimatorDatabaseContext context)
            : base(context)
        { }

        public async Task<Workflow> FindByIdAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // Include loads the admin collection so the snapshot carries it; SingleOrDefaultAsync
            // throws if more than one row matches the id.
            var data = await Context.WorkflowSet
              .Include(w => w.WorkflowAdmins)
              .SingleOrDefaultAsync(w => w.Id == id.Value);

            if (data == null)
            {
                return null;
            }

            return Workflow.Factory.CreateFrom(DataHelper.GetSnapshot(data));
        }

        public async Task<Workflow> FindByProposalAsync(EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            var data = await Context.WorkflowSet
                                    .Include(w => w.WorkflowAdmins)
                                    .SingleOrDefaultAsync(w => w.ProposalId == proposal.Value);

            // Falls back to entities added to the context but not yet saved, so a workflow created
            // earlier in the same context is still found by its proposal, which the database query
            // cannot return.
            if (data == null)
            {
                data = Context.ChangeTracker.Entries<WorkflowData>().SingleOrDefault(w => w.State == EntityState.Added && w.Entity.ProposalId == proposal.Value)?.Entity;
            }

            if (data == null)
            {
                return null;
            }

            return Workflow.Factory.CreateFrom(DataHelper.GetSnapshot(data));
        }

        public void Create(Workflow workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }

            var data = DataHelper.GetData(workflow.GetSnapshot());

            Context.WorkflowSet.Add(data);
        }

        public void Update(Workflow workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }

            // Single throws when no row matches, so updating an unknown workflow fails rather than
            // being ignored; Delete behaves the same way.
            var data = Context.WorkflowSet
              .Single(a => a.Id == workflow.Id.Value);

            DataHelper.Map(data, workflow.GetSnapshot());
        }

        public void Delete(Workflow workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }

            var data = Context.WorkflowSet
                              .Single(a => a.Id == workflow.Id.Value);

            Context.WorkflowSet.Remove(data);
        }
    }
}
