/*
 * Stores and reads the BOE attachments of proposal breakdown structures through the shared EF Core
 * context, converting between the domain PBSBOEAttachment and the PBSAttachmentContentData row by
 * way of snapshots. Most lookups project only the key and metadata columns, so the binary Content
 * is left out; Load reads it, and AddContentAsync and CopyContentAsync write it. Several methods
 * also search entities tracked in the Added state, so an attachment created in the same unit of
 * work can be found, name-checked or given content before it is saved. No method here calls
 * SaveChanges; changes are written only when the context is saved elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class PBSBOEAttachmentRepository : BaseContextProvider, IPBSBOEAttachmentRepository
    {
        public PBSBOEAttachmentRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public async Task CreateAsync(PBSBOEAttachment pbsBOEAttachment)
        {
            if (pbsBOEAttachment == null)
            {
                throw new ArgumentNullException(nameof(pbsBOEAttachment));
            }
            // AddAsync only starts tracking the converted row as Added; nothing reaches the
            // database until the context is saved.
            await Context.PBSAttachmentContentSet.AddAsync(DataHelper.GetData(pbsBOEAttachment.GetSnapshot()));
        }

        public async Task DeleteAsync(PBSBOEAttachment pbsBOEAttachment)
        {
            if (pbsBOEAttachment == null)
            {
                throw new ArgumentNullException(nameof(pbsBOEAttachment));
            }
            // Local is checked first so that an entity already tracked is the one removed, instead
            // of a second instance with the same key. The fallback projection builds an untracked
            // row holding only metadata, and Remove attaches it as Deleted, so the delete never
            // reads Content.
            var data = Context.PBSAttachmentContentSet.Local.FirstOrDefault(t => t.Id == pbsBOEAttachment.Id.Value)
                 ?? await Context.PBSAttachmentContentSet
                 .Select(x => new PBSAttachmentContentData()
                 {
                     Id = x.Id,
                 PBSDataId = x.PBSDataId,
                 Type = x.Type,
                 FileName = x.FileName,
                 Size = x.Size
                 })
                 .SingleOrDefaultAsync(t => t.Id == pbsBOEAttachment.Id.Value);
            // An id found neither in memory nor in the database is ignored without an error.
            if (data != null)
                Context.PBSAttachmentContentSet.Remove(data);
        }

        public async Task<bool> NameExistsAsync(Guid pbs, string fileName)
        {
            var content = await Context.PBSAttachmentContentSet
                .AsNoTracking()
                .AnyAsync(ta => ta.PBSDataId == pbs && ta.Type == (int)ContentType.BOE && ta.FileName == fileName);

            // The database query sees only saved rows, so pending Added entries with the same PBS,
            // BOE type and exact file name also count as a clash.
            if (content == true)
                return true;
            else
                return Context.ChangeTracker.Entries<PBSAttachmentContentData>().Any(e => e.State == EntityState.Added
                                                                                               && e.Entity.PBSDataId == pbs 
                                                                                               && e.Entity.Type == (int)ContentType.BOE 
                                                                                               && e.Entity.FileName == fileName);
        }

        public async Task<PBSBOEAttachment> FindByAsync(Guid id)
        {
            // This lookup has no Type filter, so a row of any attachment type with this id is
            // returned. Because of the projection the row is not tracked and Content is not read.
            PBSAttachmentContentData data = await Context.PBSAttachmentContentSet
                .Select(x => new PBSAttachmentContentData()
                {
                    Id = x.Id,
                    PBSDataId = x.PBSDataId,
                    Type = x.Type,
                    FileName = x.FileName,
                    Size = x.Size
                })
                .FirstOrDefaultAsync(boe => boe.Id == id);

            if (data == null)
            {
                // Local also holds Added entities that are not yet saved, so an attachment created
                // in this unit of work can still be found.
                data = Context.PBSAttachmentContentSet.Local.Select(x => new PBSAttachmentContentData()
                {
                    Id = x.Id,
                    PBSDataId = x.PBSDataId,
                    Type = x.Type,
                    FileName = x.FileName,
                    Size = x.Size
                })
                .FirstOrDefault(boe => boe.Id == id);
            }
            if (data == null)
                return null;
           
            return PBSBOEAttachment.Factory.CreateFrom(data.GetSnapshot());
        }

        public async Task<IEnumerable<PBSBOEAttachment>> FindAllAsync(Guid proposal)
        {
            // Rows are matched to the proposal through the ProposalDataId of their parent PBS, and
            // only that one parent column is projected. Unsaved attachments are not returned.
            return await Context.PBSAttachmentContentSet
                .Include(boe => boe.ProposalBreakdownStructureData)
                .Select(x => new PBSAttachmentContentData()
                {
                    Id = x.Id,
                    PBSDataId = x.PBSDataId,
                    Type = x.Type,
                    FileName = x.FileName,
                    Size = x.Size,
                    ProposalBreakdownStructureData = new ProposalBreakdownStructureData()
                    {

                        ProposalDataId = x.ProposalBreakdownStructureData.ProposalDataId
                    },
                })
                .Where(boe => boe.ProposalBreakdownStructureData.ProposalDataId == proposal && boe.Type == (int)ContentType.BOE)
                .Select(boe => PBSBOEAttachment.Factory.CreateFrom(boe.GetSnapshot()))
                .ToListAsync();
        }

        public async Task<IEnumerable<PBSBOEAttachment>> FindByPBSAsync(Guid pbsId)
        {

            // Like FindAllAsync, this reads saved rows only and never returns unsaved Added
            // attachments.
            return await Context.PBSAttachmentContentSet
                .Select(x => new PBSAttachmentContentData()
                {
                    Id = x.Id,
                    PBSDataId = x.PBSDataId,
                    Type = x.Type,
                    FileName = x.FileName,
                    Size = x.Size
                })
                .Where(boe => boe.PBSDataId == pbsId && boe.Type == (int)ContentType.BOE)
                .Select(boe => PBSBOEAttachment.Factory.CreateFrom(boe.GetSnapshot()))
                .ToListAsync();
        }

        public async Task AddContentAsync(Guid pbsBOEAttachmentId, byte[] content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            // This query tracks the full row, Content included, so the assignments below are
            // picked up as changes when the context is saved.
            var item = await Context.PBSAttachmentContentSet
                .SingleOrDefaultAsync(t => t.Id == pbsBOEAttachmentId);
            if (item == null)
            {
                // An attachment added but not yet saved is not in the database, so the pending
                // Added entries are searched for it.
                item = Context.ChangeTracker.Entries<PBSAttachmentContentData>().FirstOrDefault(e => e.State == EntityState.Added
                                                                                                    && e.Entity.Id == pbsBOEAttachmentId)?.Entity;
            }
            if (item != null)
            {
                // Size follows the byte count: a 2048-byte array sets Size to 2048, and an empty
                // array sets 0, which Load later treats as having no content.
                item.Size = content.Length;
                item.Content = content;
            }
        }



        public async Task<PBSBOEAttachmentContent> Load(PBSBOEAttachment pbsBOEAttachment)
        {
            if (pbsBOEAttachment == null)
            {
                throw new ArgumentNullException(nameof(pbsBOEAttachment));
            }

            // A null Size returns null without querying the database.
            if (!pbsBOEAttachment.Size.HasValue)
                return null;

            // The row must also have a stored Size above zero, so an attachment whose content is
            // empty yields null.
            var content = await Context.PBSAttachmentContentSet
                .AsNoTracking()
                .FirstOrDefaultAsync(c => c.Id == pbsBOEAttachment.Id.Value && c.Size.HasValue && c.Size > 0);
            
            return content != null ? new PBSBOEAttachmentContent(content.Id, content.Content) : null;
        }

        public async Task CopyContentAsync(PBSBOEAttachment source, PBSBOEAttachment target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // The source row is only read, so it is loaded untracked. The target row is loaded
            // tracked so that writing to it is saved.
            var sourceContent = await Context.PBSAttachmentContentSet.AsNoTracking().FirstOrDefaultAsync(c => c.Id == source.Id.Value);

            var item = await Context.PBSAttachmentContentSet.FirstOrDefaultAsync(c => c.Id == target.Id.Value);
            if (item == null)
            {
                item = Context.ChangeTracker.Entries<PBSAttachmentContentData>().FirstOrDefault(e => e.State == EntityState.Added
                                                                                                    && e.Entity.Id == target.Id.Value)?.Entity;
            }
            // If either row is missing, nothing changes and no error is raised.
            if (item != null && sourceContent != null)
            {
                // Size is copied as stored on the source, null included, rather than computed from
                // the copied bytes.
                item.Size = sourceContent.Size;
                item.Content = sourceContent?.Content;
            }

        }
    }
}
