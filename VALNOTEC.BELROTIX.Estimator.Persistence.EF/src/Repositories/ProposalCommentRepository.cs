/*
 * Loads and stages changes to proposal comments through the EF Core context from the base class.
 * Reads turn each stored row, with its replies, into a snapshot and rebuild the domain comment
 * with its factory. Writes go the other way, from a domain comment's snapshot to a data row.
 * Create, Delete and Update only change what the context holds, so nothing reaches the database
 * until the context's changes are saved.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using  System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class ProposalCommentRepository : BaseContextProvider, IProposalCommentRepository
    {
        public ProposalCommentRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task<ProposalComment> FindByAsync(EntityId id)
        {

            if (id == null)
            {
                throw new
                ArgumentNullException(nameof(id));
            }

            // Replies are loaded with the comment so its snapshot carries them;
            // SingleOrDefaultAsync throws if more than one row has this id.
            var comment = await Context.ProposalCommentSet.Include(c => c.Replies).SingleOrDefaultAsync(c => c.Id == id.Value);

            // A missing id gives null, not an exception.
            if (comment == null)
            {
                return null;
            }

            return ProposalComment.Factory.CreateFrom(comment.GetSnapshot());

        }

        public virtual async Task<IEnumerable<ProposalComment>> FindByActivityAsync(EntityId activity)
        {

            if (activity == null)
            {
                throw new
                ArgumentNullException(nameof(activity));
            }

            return await Context.ProposalCommentSet
                .Include(c => c.Replies).Where(c => c.ProposalActivityId == activity.Value)
                .Select(c => ProposalComment.Factory.CreateFrom(c.GetSnapshot())).ToListAsync();
        }

        public virtual async Task<IEnumerable<ProposalComment>> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            // AsNoTracking keeps these rows out of the context, unlike FindByActivityAsync. The
            // filter goes through the activity's proposal id, so comments from every activity of
            // the proposal are returned.
            return await Context.ProposalCommentSet
                .AsNoTracking()
                .Include(c => c.ProposalActivity)
                .Include(c => c.Replies).Where(c => c.ProposalActivity.ProposalId == proposalId.Value)
                .Select(c => ProposalComment.Factory.CreateFrom(c.GetSnapshot())).ToListAsync();
        }

        public virtual void Create(ProposalComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            Context.ProposalCommentSet.Add(comment.GetSnapshot().GetProposalCommentData());
        }

        public virtual void Delete(ProposalComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            // Single throws when no row, or more than one row, has the comment's id, so deleting
            // an unknown comment fails here.
            var comm = Context.ProposalCommentSet.Single(c => c.Id == comment.Id.Value);

            Context.ProposalCommentSet.Remove(comm);
        }

        public virtual void Update(ProposalComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            // The stored row is loaded with its replies and tracked, and Map receives the
            // comment's snapshot, so the context sees any changes on that row.
            Context.ProposalCommentSet.Include(c => c.Replies).Single(c => c.Id == comment.Id.Value).Map(comment.GetSnapshot());
        }
    }
}
