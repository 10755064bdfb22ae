/*
 * Stores and reads task comments and their replies through the EF Core context, converting between
 * domain comments and stored rows by way of snapshots. Reads turn each loaded row into a domain
 * object with TaskComment.Factory.CreateFrom. Writes build or update rows from a domain snapshot
 * through DataHelper. Create, Delete and Update only stage changes in the context, and nothing
 * reaches the database until the context saves.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using Domain.Collaboration.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    public class TaskCommentRepository : BaseContextProvider, ITaskCommentRepository
    {
        public TaskCommentRepository(EstimatorDatabaseContext context)
            : base(context)
        {

        }

        public virtual async Task<TaskComment> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // Replies are loaded together with the comment. SingleOrDefaultAsync returns null when
            // no row has this id and throws if more than one row does.
            var comment = await Context.TaskCommentSet.Include(c => c.Replies).SingleOrDefaultAsync(c => c.Id == id.Value);
            if (comment == null)
            {
                return null;
            }

            return TaskComment.Factory.CreateFrom(comment.GetSnapshot());
        }
        public virtual async Task<IEnumerable<TaskComment>> FindByActivityAsync(EntityId activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            // The filter uses the activity's key column directly, so the query needs no navigation
            // join. An activity with no comments gives an empty list, not null.
            return await Context.TaskCommentSet
                .Include(c => c.Replies)
                .Where(c => c.TaskActivityId == activity.Value)
                .Select(c => TaskComment.Factory.CreateFrom(c.GetSnapshot())).ToListAsync();
        }
        public virtual async Task<IEnumerable<TaskComment>> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            // AsNoTracking keeps these rows out of the change tracker. The filter walks from
            // comment to activity to task to breakdown structure, so only comments under the given
            // proposal are returned.
            return await Context.TaskCommentSet
                .AsNoTracking()
                .Include(c => c.Replies)
                .Include(c => c.TaskActivity)
                .ThenInclude(a => a.Task)
                .ThenInclude(t => t.ProposalBreakdownStructure)
                .Where(c => c.TaskActivity.Task.ProposalBreakdownStructure.ProposalDataId == proposalId.Value)
                .Select(c => TaskComment.Factory.CreateFrom(c.GetSnapshot())).ToListAsync();
        }

        public virtual void Create(TaskComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            Context.TaskCommentSet.Add(DataHelper.GetTaskCommentData(comment.GetSnapshot()));
        }
        public virtual void Delete(TaskComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            // Single throws InvalidOperationException if no stored comment has this id, so
            // deleting an unknown comment fails here. The row is loaded first so that Remove can
            // mark a tracked entity as Deleted.
            var data = Context.TaskCommentSet.Single(c => c.Id == comment.Id.Value);

            Context.TaskCommentSet.Remove(data);
        }
        public virtual void Update(TaskComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            // Replies are loaded so that DataHelper.Map receives the tracked entity with its reply
            // collection in place. Any changes Map makes to that entity are picked up by the
            // change tracker when the context saves.
            var data = Context.TaskCommentSet.Include(c => c.Replies).Single(c => c.Id == comment.Id.Value);

            DataHelper.Map(data, comment.GetSnapshot());
        }
    }
}
