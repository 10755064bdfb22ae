/*
 * Reads and writes statement-of-work rows, meaning PBS content rows whose Type is ContentType.SOW,
 * through the EF context held by the base class. The lookups first check entities the context
 * already tracks and only then query the database. They project id, owner, type and size, so the
 * content bytes are read only by LoadAsync and CopyContentAsync. Create, update and copy change
 * tracked entities, but no method here saves the context, so the caller must save it for those
 * changes to persist.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.Linq;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Represents an implmentation of IPBSSOWRepository interface using Entity Framework
    /// </summary>
    /// <seealso cref="VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.IPBSSOWRepository" />
    /// <seealso cref="BaseContextProvider" />
    public class PBSSOWRepository : BaseContextProvider, IPBSSOWRepository
    {
        /// <summary>
        /// Initializes a new instance of the PBSSOWRepository class.
        /// </summary>
        /// <param name="context">The context.</param>
        public PBSSOWRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Finds by PBS asynchronous.
        /// </summary>
        /// <param name="pbsId">The pbs identifier.</param>
        public virtual async Task<PBSSOW> FindByPBSAsync(System.Guid pbsId)
        {
            // Local searches only entities already tracked by the context, so a row added by
            // CreateAsync but not yet saved is found here even though the database query below
            // would miss it.
            PBSContentData result = Context.PBSContentSet.Local.Select(x => new PBSContentData { Id = x.Id, PBSDataId = x.PBSDataId, Type = x.Type, Size = x.Size}).FirstOrDefault(t => t.PBSDataId == pbsId && t.Type == (int)ContentType.SOW);
            if (result == null)
            {
                // Runs only when nothing tracked matched. The projection leaves Content unset, so
                // the blob is not transferred.
                result = await Context.PBSContentSet.Include(t => t.ProposalBreakdownStructureData).Select(x => new PBSContentData { Id = x.Id, PBSDataId = x.PBSDataId, Type = x.Type, Size = x.Size }).FirstOrDefaultAsync(t => t.PBSDataId == pbsId && t.Type == (int)ContentType.SOW);
            }
            if (result == null)
            {
                return null;
            }
            // Returns a domain PBSSOW built from the projected row's snapshot. Its Size comes from
            // the stored row and is what LoadAsync later checks.
            return PBSSOW.Factory.CreateFrom(result.GetSnapshot());
        }

        /// <summary>
        /// Finds by identifier asynchronous.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public async Task<PBSSOW> FindByIdAsync(System.Guid id)
        {
            // Matches the content row's own id. A row with that id but a different Type yields
            // null.
            PBSContentData result = Context.PBSContentSet.Local.Select(x => new PBSContentData { Id = x.Id, PBSDataId = x.PBSDataId, Type = x.Type, Size = x.Size }).FirstOrDefault(t => t.Id == id && t.Type == (int)ContentType.SOW);
            if (result == null)
            {
                result = await Context.PBSContentSet.Select(x => new PBSContentData { Id = x.Id, PBSDataId = x.PBSDataId, Type = x.Type, Size = x.Size }).FirstOrDefaultAsync(t => t.Id == id && t.Type == (int)ContentType.SOW);
            }
            if (result == null)
            {
                return null;
            }
            return PBSSOW.Factory.CreateFrom(result.GetSnapshot());
        }


        /// <summary>
        /// Creates the asynchronous.
        /// </summary>
        /// <param name="pbsSOW">The PBS sow.</param>        
        public async Task CreateAsync(PBSSOW pbsSOW)
        {            
            if (pbsSOW == null)
            {
                throw new System.ArgumentNullException(nameof(pbsSOW));
            }
            
            // AddAsync only marks the entity as Added. The insert happens when the caller saves
            // the context.
            await Context.PBSContentSet.AddAsync(pbsSOW.GetSnapshot().GetData());            
        }

        /// <summary>
        /// Updates the asynchronous.
        /// </summary>
        /// <param name="content">The content.</param>
        public async Task UpdateAsync(PBSSOWContent content)
        {
            if (content == null)
            {
                throw new System.ArgumentNullException(nameof(content));
            }

            // A row found by this query is tracked, so the assignments at the end are detected as
            // changes on save.
            var sowContentData = await Context.PBSContentSet.FirstOrDefaultAsync(c => c.Id == content.OwnerId.Value);
            if(sowContentData == null)
            {
                // A row added but not yet saved is not returned by a database query, so the change
                // tracker's Added entries are searched as well.
                sowContentData = Context.ChangeTracker.Entries<PBSContentData>().FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == content.OwnerId.Value)?.Entity;
            }
            if(sowContentData == null)
            {
                throw new PBSSOWNotFoundException(content.OwnerId);
            }

                        
            // Size follows the byte count, so a 2048-byte document stores 2048. LoadAsync returns
            // null for a size of zero, so an empty array makes the content unloadable.
            sowContentData.Size = content.Content.LongLength;
            sowContentData.Content = content.Content;
        }


        public async Task<IEnumerable<PBSSOW>> FindAllAsync(Guid proposal)
        {
            // The parent is projected down to ProposalDataId so the filter can match the proposal.
            // The result holds every SOW row under any PBS of that proposal. It is an empty list
            // when none match, and it excludes unsaved rows because only the database is queried.
            return await Context.PBSContentSet.Include(t => t.ProposalBreakdownStructureData).Select(x => new PBSContentData { Id = x.Id, PBSDataId = x.PBSDataId, Type = x.Type, Size = x.Size, ProposalBreakdownStructureData = new ProposalBreakdownStructureData { ProposalDataId = x.ProposalBreakdownStructureData.ProposalDataId} }).Where(t => t.ProposalBreakdownStructureData.ProposalDataId == proposal && t.Type == (int)ContentType.SOW).Select(t => PBSSOW.Factory.CreateFrom(t.GetSnapshot())).ToListAsync();
        }

        /// <summary>
        /// Loads the asynchronous.
        /// </summary>
        /// <param name="pbsSOW">The PBS sow.</param>        
        public async Task<PBSSOWContent> LoadAsync(PBSSOW pbsSOW)
        {            
            if (pbsSOW == null)
            {
                throw new System.ArgumentNullException(nameof(pbsSOW));
            }
            // A null Size means no content was ever stored, so neither the tracker nor the
            // database is consulted.
            if(pbsSOW.Size == null)
            {
                return null;
            }
            // Unsaved edits win: if the change tracker holds a modified or added entry for this id, the
            // database is not queried, and such an entry with empty or null size yields null
            // rather than falling back to stored content.
            var document = Context.ChangeTracker.Entries<PBSContentData>().Any(e => (e.State == EntityState.Modified || e.State == EntityState.Added) && e.Entity.Id == pbsSOW.Id.Value) ? 
                Context.ChangeTracker.Entries<PBSContentData>().FirstOrDefault(e => (e.State == EntityState.Modified || e.State == EntityState.Added) && e.Entity.Id == pbsSOW.Id.Value && e.Entity.Size != null && e.Entity.Size > 0)?.Entity
                        :
                await Context.PBSContentSet.AsNoTracking().FirstOrDefaultAsync(c => c.Id == pbsSOW.Id.Value && c.Size != null && c.Size > (long?)0);

            // Null covers a missing row, as well as a row whose size is null or zero.
            if (document == null)
            {
                return null;
            }

            // The content wraps the row's id and its raw bytes.
            var content = new PBSSOWContent(document.Id, document.Content);

            return content;
        }

        /// <summary>
        /// Copies the content asynchronous.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>        
        public async Task CopyContentAsync(PBSSOW source, PBSSOW target)
        {            
            if (source == null)
            {
                throw new System.ArgumentNullException(nameof(source));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // The source is read from the database without tracking, so unsaved changes to the
            // source's content are not copied.
            var sourceContent = await Context.PBSContentSet.AsNoTracking().FirstOrDefaultAsync(c => c.Id == source.Id.Value);

            // The target is loaded as a tracked entity so that the assignments below are saved
            // with the context. As in UpdateAsync, unsaved Added rows are checked next.
            var sowContentData = await Context.PBSContentSet.FirstOrDefaultAsync(c => c.Id == target.Id.Value);
            if (sowContentData == null)
            {
                sowContentData = Context.ChangeTracker.Entries<PBSContentData>().FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == target.Id.Value)?.Entity;
            }

            // A missing target is ignored silently rather than raising PBSSOWNotFoundException as
            // UpdateAsync does.
            if(sowContentData != null)
            {

                // When the source has no bytes, the target keeps its existing content and size.
                if(sourceContent?.Content != null)
                {
                    sowContentData.Content = sourceContent?.Content;
                    sowContentData.Size = sourceContent?.Content?.LongLength;
                }
            }
        }
    }    
}
