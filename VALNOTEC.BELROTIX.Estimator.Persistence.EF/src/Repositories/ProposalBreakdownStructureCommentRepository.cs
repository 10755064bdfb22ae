/*
 * Converts between comment rows in the context's PBSCommentSet and domain comment objects. Reads
 * load rows with their replies and hand each row's snapshot to the domain factory. Writes turn a
 * domain snapshot into a new row or map it onto an existing tracked row. Create, Delete and Update
 * only change tracked state, and nothing reaches the database until the shared context is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class ProposalBreakdownStructureCommentRepository : BaseContextProvider, IProposalBreakdownStructureCommentRepository
    {
        public ProposalBreakdownStructureCommentRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task<ProposalBreakdownStructureComment> FindByAsync(EntityId id)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));
            // Replies are loaded so they are on the row before its snapshot is taken. A missing id
            // returns null, and SingleOrDefaultAsync throws if two rows match.
            var comment = await Context.PBSCommentSet.Include(c => c.Replies)
                .SingleOrDefaultAsync(c => c.Id == id.Value);
            return comment == null ? null : ProposalBreakdownStructureComment.Factory.CreateFrom(comment.GetSnapshot());
        }

        public virtual async Task<IEnumerable<ProposalBreakdownStructureComment>> FindByActivityAsync(EntityId activity)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            return await Context.PBSCommentSet.Include(c => c.Replies)
                .Where(c => c.PBSActivityId == activity.Value)
                .Select(c => ProposalBreakdownStructureComment.Factory.CreateFrom(c.GetSnapshot()))
                .ToListAsync();
        }

        public virtual async Task<IEnumerable<ProposalBreakdownStructureComment>> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null) throw new ArgumentNullException(nameof(proposalId));
            // AsNoTracking returns detached rows because nothing here edits them. The filter walks
            // from the comment to its activity and then to its breakdown structure, keeping rows
            // whose ProposalDataId matches.
            return await Context.PBSCommentSet.AsNoTracking()
                                   .Include(c => c.Replies)
                                   .Include(c => c.PBSActivity)
                                   .ThenInclude(a => a.PBS)
                                   .Where(c => c.PBSActivity.PBS.ProposalDataId == proposalId.Value)
                                   .Select(c => ProposalBreakdownStructureComment.Factory.CreateFrom(c.GetSnapshot())).ToListAsync();
        }

        public virtual void Create(ProposalBreakdownStructureComment comment)
        {
            if (comment == null) throw new ArgumentNullException(nameof(comment));
            Context.PBSCommentSet.Add(comment.GetSnapshot().GetPBSCommentData());
        }

        public virtual void Delete(ProposalBreakdownStructureComment comment)
        {
            if (comment == null) throw new ArgumentNullException(nameof(comment));
            // Single throws when no row has this id, so deleting an unknown comment fails here
            // instead of being ignored.
            var data = Context.PBSCommentSet.Single(c => c.Id == comment.Id.Value);
            Context.PBSCommentSet.Remove(data);
        }

        public virtual void Update(ProposalBreakdownStructureComment comment)
        {
            if (comment == null) throw new ArgumentNullException(nameof(comment));
            // The row is fetched tracked, with its replies, and Map copies the snapshot onto it so
            // the context detects the changes on save.
            var data = Context.PBSCommentSet.Include(c => c.Replies).Single(c => c.Id == comment.Id.Value);
            data.Map(comment.GetSnapshot());
        }
    }
}
