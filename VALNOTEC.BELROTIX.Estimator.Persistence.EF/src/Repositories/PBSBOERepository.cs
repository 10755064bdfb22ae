/*
 * Reads and writes basis-of-estimate rows in the context's PBSContentSet and turns them into
 * PBSBOE domain objects through DataHelper snapshots and PBSBOE.Factory. The find methods project
 * each row to Id, PBSDataId, Type and Size, so the content body is never fetched by them.
 * LoadAsync reads the body separately, and UpdateAsync or CopyContentAsync change it on tracked
 * entities. Nothing here calls SaveChanges, so writes reach the database only when the caller
 * saves the shared context. Rows added by CreateAsync but not yet saved are found through Local or
 * the change tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Logging;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Stores master basis-of-estimate documents attached to breakdown structures. Every lookup
    /// filters on ContentType.BOE.
    /// </summary>
    public class PBSBOERepository:BaseContextProvider,IPBSBOERepository
    {
        public PBSBOERepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task<PBSBOE> FindByPBSAsync(Guid pbsId)
        {
            // Local holds entities this context already tracks, including ones added and not yet
            // saved, so a BOE created earlier in the same unit of work is found without a database
            // query.
            var content = Context.PBSContentSet.Local.Select(x=> new PBSContentData()
            {
                Id = x.Id,
                PBSDataId =  x.PBSDataId,
                Type = x.Type,
                Size = x.Size
                
            }).FirstOrDefault(t => t.PBSDataId  == pbsId && t.Type == (int)ContentType.BOE);

            // The database is queried only when nothing tracked matches. Only the projected
            // columns are read, so Content stays unloaded here too.
            if(content==null)
                content =   await Context.PBSContentSet
                    .Include(t => t.ProposalBreakdownStructureData)
                    .Select(x => new PBSContentData()
                {
                    Id = x.Id,
                    PBSDataId = x.PBSDataId,
                    Type = x.Type,
                    Size = x.Size

                }).FirstOrDefaultAsync(t => t.PBSDataId == pbsId && t.Type == (int)ContentType.BOE);
            if (content == null)
                return null;
            // A missing row gives null rather than an exception.
            return PBSBOE.Factory.CreateFrom(DataHelper.GetSnapshot(content));
        }
        public async Task<PBSBOE> FindByIdAsync(Guid id)
        {
            var content = Context.PBSContentSet.Local.Select(x => new PBSContentData()
            {
                Id = x.Id,
                PBSDataId = x.PBSDataId,
                Type = x.Type,
                Size = x.Size

            }).FirstOrDefault(t => t.Id == id && t.Type == (int)ContentType.BOE);

            // Same two-step lookup as FindByPBSAsync, keyed on the row Id instead of the breakdown
            // structure Id.
            if (content == null)
                content = await Context.PBSContentSet.Select(x => new PBSContentData()
                {
                    Id = x.Id,
                    PBSDataId = x.PBSDataId,
                    Type = x.Type,
                    Size = x.Size

                }).FirstOrDefaultAsync(t => t.Id == id && t.Type == (int)ContentType.BOE);
            if (content == null)
                return null;
            return PBSBOE.Factory.CreateFrom(DataHelper.GetSnapshot(content));
        }
        public async Task CreateAsync(PBSBOE pbsBOE)
        {
            if(pbsBOE==null)
                throw new ArgumentNullException(nameof(pbsBOE));
          // AddAsync only marks the entity as Added. The find methods can see it through Local
          // until the context is saved.
          await Context.PBSContentSet.AddAsync(DataHelper.GetData(pbsBOE.GetSnapshot()));
        }
        public async Task UpdateAsync(PBSBOEContent content)
        {
            if(content==null)
                throw new ArgumentNullException(nameof(content));
            // OwnerId.Value is matched against the content row's Id. A database query cannot
            // return a row that is only added in this context, which is why the change tracker is
            // searched next.
            var pbsEntity = await Context.PBSContentSet.FirstOrDefaultAsync(c => c.Id == content.OwnerId.Value);
            if (pbsEntity == null)
            {
                pbsEntity =
                    Context.ChangeTracker.Entries<PBSContentData>().FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == content.OwnerId.Value)
                        ?.Entity;
            }
            if (pbsEntity == null)
                throw new PBSBOENotFoundException(content.OwnerId);
            // Size follows the new content's length: content of length 2048 gives Size 2048, and
            // LoadAsync returns the body only when Size is above zero.
            pbsEntity.Size = content.Content.Length;
            pbsEntity.Content= content.Content;
        }
        public async Task<IEnumerable<PBSBOE>> FindAllAsync(Guid proposal)
        {
            // The nested ProposalBreakdownStructureData carries only ProposalDataId, which the
            // Where after the projection needs. Unlike the find methods, Local is not checked, so
            // unsaved BOEs are left out. No match gives an empty sequence.
            var pbses = await Context.PBSContentSet
                .Include(t => t.ProposalBreakdownStructureData)
                .Select(x => new PBSContentData()
                {
                    Id = x.Id,
                    PBSDataId = x.PBSDataId,
                    Type = x.Type,
                    Size = x.Size,
                    ProposalBreakdownStructureData = new ProposalBreakdownStructureData()
                    {
                        ProposalDataId = x.ProposalBreakdownStructureData.ProposalDataId
                    }

                })
                .Where(t => t.ProposalBreakdownStructureData.ProposalDataId == proposal && t.Type ==(int) ContentType.BOE)
                .ToListAsync();
            // The Select is deferred, so the factory runs again each time the result is
            // enumerated.
            return pbses.Select(t=>PBSBOE.Factory.CreateFrom(DataHelper.GetSnapshot(t)));
        }

        public async Task<PBSBOEContent> LoadAsync(PBSBOE pbsBOE)
        {
            if (pbsBOE == null)
                throw new ArgumentNullException(nameof(pbsBOE));
            // A null Size means no content is recorded. Null is returned without touching the
            // context.
            if (pbsBOE.Size == null)
                return null;
            PBSContentData content= null;
            // An entity already added or edited in this context wins over the database, so unsaved content
            // from UpdateAsync or CopyContentAsync is returned rather than the stored copy.
            var trackedContent = Context.ChangeTracker.Entries<PBSContentData>()
                .Any(e => (e.State == EntityState.Modified || e.State == EntityState.Added) && e.Entity.Id == pbsBOE.Id.Value);
            if (trackedContent)
            {
                // The Size > 0 condition means a tracked entry with zero or null Size yields null,
                // even if the database holds a body.
                content = Context.ChangeTracker.Entries<PBSContentData>().FirstOrDefault(e =>
                    (e.State == EntityState.Modified || e.State == EntityState.Added) && e.Entity.Id == pbsBOE.Id.Value && e.Entity.Size > 0)?.Entity;
            }
            else
            {
                // AsNoTracking keeps the loaded row out of the change tracker, so a later
                // LoadAsync still takes this database branch.
                content = await Context.PBSContentSet.AsNoTracking()
                    .FirstOrDefaultAsync(c => c.Id == pbsBOE.Id.Value && c.Size!=null&&c.Size>0);
            }
            if (content == null)
                return null;
            return new PBSBOEContent(content.Id,content.Content);
        }

        public async Task CopyContentAsync(PBSBOE source, PBSBOE target)
        {
            if(source==null)
                throw new ArgumentNullException(nameof(source));
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            // The source is read without tracking, straight from the database. Unsaved edits to
            // the source in this context are therefore not copied.
            var sourceContent = await Context.PBSContentSet.AsNoTracking().FirstOrDefaultAsync(c => c.Id == source.Id.Value);
            // The target is loaded tracked, so the assignments below become an update when the
            // context is saved.
            var content = await Context.PBSContentSet.FirstOrDefaultAsync(c => c.Id == target.Id.Value);
            if (content == null)
            {
                content =
                    Context.ChangeTracker.Entries<PBSContentData>().FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == target.Id.Value)
                        ?.Entity;
            }

            // A missing target, or a source without content, leaves everything unchanged and
            // throws nothing.
            if (content != null)
            {
                if (sourceContent?.Content != null)
                {
                    content.Content = sourceContent?.Content;
                    content.Size = sourceContent?.Content.Length;
                }
            }
        }
    }
}
