namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Threading.Tasks;
   using Task = System.Threading.Tasks.Task;
   using Domain.ProposalManagement.Model;
   using Microsoft.EntityFrameworkCore;
   using DataModel;
   using System.Linq.Expressions;

   /// <summary>
   /// Provides a collection-like interface for operating with <see cref="PBSSOWAttachment"/> objects stored in a context.
   /// </summary>
   public class PBSSOWAttachmentRepository : BaseContextProvider, IPBSSOWAttachmentRepository
   {
      public PBSSOWAttachmentRepository(EstimatorDatabaseContext context)
         : base(context)
      {
      }

      /// <summary>
      /// Adds entity to repository
      /// </summary>
      /// <param name="pbsSOWAttachment">The <see cref="PBSSOWAttachment"/> object to add.</param>
      public async Task CreateAsync(PBSSOWAttachment pbsSOWAttachment)
      {
         if (pbsSOWAttachment == null) throw new ArgumentNullException(nameof(pbsSOWAttachment));
         
         // The attachment is only added to the context here. Nothing is written until the context
         // is saved elsewhere, so callers in the same unit of work must look at Added entries to
         // see it.
         await Context.PBSAttachmentContentSet.AddAsync(DataHelper.GetData(pbsSOWAttachment.GetSnapshot())).ConfigureAwait(false);
      }

      /// <summary>
      /// Deletes an attachment from the store.
      /// </summary>
      /// <param name="pbsSOWAttachment">The <see cref="PBSSOWAttachment"/> object contains the identifier for the PBSSOWAttachment object that should be removed.</param>
      public async Task DeleteAsync(PBSSOWAttachment pbsSOWAttachment)
      {
         if (pbsSOWAttachment == null) throw new ArgumentNullException(nameof(pbsSOWAttachment));

         // The projection leaves out Content so the file bytes are not read just to find the row.
         var contentData =
            Context.PBSAttachmentContentSet.Local.FirstOrDefault(t => t.Id == pbsSOWAttachment.Id.Value) ??
            await
               Context.PBSAttachmentContentSet
                  .Select(
                     x =>
                        new PBSAttachmentContentData
                        {
                           Id = x.Id,
                           PBSDataId = x.PBSDataId,
                           Type = x.Type,
                           FileName = x.FileName,
                           Size = x.Size
                        })
                  .SingleOrDefaultAsync(t => t.Id == pbsSOWAttachment.Id.Value)
                  .ConfigureAwait(false);

         if (contentData == null) return;

         Context.PBSAttachmentContentSet.Remove(contentData);
      }

      /// <summary>
      /// Checks if an attachment with the file name exists for the pbs in the repository.
      /// </summary>
      /// <param name="pbs">The PBS unique identity value which is used to verify.</param>
      /// <param name="fileName">File name to verify</param>
      /// <returns><c>true</c> if in repository; otherwise , <c>false</c>.</returns>
      public async Task<bool> NameExistsAsync(Guid pbs, string fileName)
      {
         // Only rows of Type 2 count, so attachments of other types that share this set never
         // block a name. Comparison is exact on PBS id and file name.
         var cnt = await this.Context.PBSAttachmentContentSet.AsNoTracking()
            .AnyAsync(ta => ta.PBSDataId == pbs && ta.Type == (int)Data.Proposal.ContentType.SOW && ta.FileName == fileName)
            .ConfigureAwait(false);

         if (cnt) return true;

         // Rows added in this context but not yet saved are invisible to the query above. Checking
         // Added entries lets two attachments with the same name in one unit of work be caught as
         // duplicates.
         return this.Context.ChangeTracker.Entries<PBSAttachmentContentData>()
            .Any(e => e.State == Microsoft.EntityFrameworkCore.EntityState.Added &&
                      e.Entity.PBSDataId == pbs &&
                      e.Entity.Type == (int)Data.Proposal.ContentType.SOW &&
                      e.Entity.FileName == fileName);
      }

      /// <summary>
      /// Finds the requested attachment.
      /// </summary>
      /// <param name="id">The unique identity value use for find the requested item.</param>
      /// <returns><see cref="PBSSOWAttachment"/> object.</returns>
      public async Task<PBSSOWAttachment> FindByAsync(Guid id)
      {
         // Content is left out here as well. Attachments returned by this method carry metadata
         // only, and their bytes come from LoadAsync.
         var sowData =
            await
               Context.PBSAttachmentContentSet.Select(
                  x =>
                     new PBSAttachmentContentData
                     {
                        Id = x.Id,
                        PBSDataId = x.PBSDataId,
                        Type = x.Type,
                        FileName = x.FileName,
                        Size = x.Size
                     })
                  .FirstOrDefaultAsync(sow => sow.Id == id)
                  .ConfigureAwait(false);

         if (sowData == null)
         {
            // Falls back to the context's local view so that an attachment created but not yet
            // saved can still be found by id. The projection builds a new object, so the result is
            // not the tracked instance.
            sowData = Context.PBSAttachmentContentSet.Local
               .Select(x =>
                  new PBSAttachmentContentData
                  {
                     Id = x.Id,
                     PBSDataId = x.PBSDataId,
                     Type = x.Type,
                     FileName = x.FileName,
                     Size = x.Size
                  })
               .FirstOrDefault(sow => sow.Id == id);
         }

         // Null when the id is neither stored nor pending in this context.
         if (sowData == null) return null;

         return PBSSOWAttachment.Factory.CreateFrom(sowData.GetSnapshot());
      }

      /// <summary>
      /// Gets the SOW attachments of a proposal.
      /// </summary>
      /// <returns>A collection of all the <see cref="PBSSOWAttachment"/> objects currently stored in the context.</returns>
      public async Task<IEnumerable<PBSSOWAttachment>> FindAllAsync(Guid proposal)
      {
         // Only the parent's ProposalDataId is projected, which is enough to filter by proposal
         // inside the query without loading the whole breakdown item.
         return
            await
               Context.PBSAttachmentContentSet
                  .Include(sow => sow.ProposalBreakdownStructureData)
                  .Select(x =>
                     new PBSAttachmentContentData
                     {
                        Id = x.Id,
                        PBSDataId = x.PBSDataId,
                        Type = x.Type,
                        FileName = x.FileName,
                        Size = x.Size,
                        ProposalBreakdownStructureData = new ProposalBreakdownStructureData
                        {
                           ProposalDataId = x.ProposalBreakdownStructureData.ProposalDataId,
                        }
                     })
                  .Where(sow => sow.ProposalBreakdownStructureData.ProposalDataId == proposal && sow.Type == (int)Data.Proposal.ContentType.SOW)
                  .Select(sow => PBSSOWAttachment.Factory.CreateFrom(sow.GetSnapshot()))
                  .ToListAsync()
                  .ConfigureAwait(false);
      }

      /// <summary>
      /// Finds all SOW attachment for PBS
      /// </summary>
      /// <param name="pbsId">PBS tu select attachment</param>
      /// <returns>A collection of all the <see cref="PBSSOWAttachment"/> objects currently stored in the context.</returns>
      public async Task<IEnumerable<PBSSOWAttachment>> FindByPBSAsync(Guid pbsId)
      {
         // Filters by the breakdown item directly. Only Type 2 rows are returned, and their
         // content is not loaded.
         return
            await
               Context.PBSAttachmentContentSet
                  .Select(x =>
                     new PBSAttachmentContentData
                     {
                        Id = x.Id,
                        PBSDataId = x.PBSDataId,
                        Type = x.Type,
                        FileName = x.FileName,
                        Size = x.Size
                     })
                  .Where(sow => sow.PBSDataId == pbsId && sow.Type == (int)Data.Proposal.ContentType.SOW)
                  .Select(sow => PBSSOWAttachment.Factory.CreateFrom(sow.GetSnapshot()))
                  .ToListAsync()
                  .ConfigureAwait(false);
      }

      /// <summary>
      /// Adds a SOW content to an attachment
      /// </summary>
      /// <param name="pbsSOWAttachmentId">The <see cref="PBSSOWAttachment"/> object attachment identity</param>
      /// <param name="content">The content to add</param>
      public async Task AddContentAsync(Guid pbsSOWAttachmentId, byte[] content)
      {
         if (content == null) throw new ArgumentNullException(nameof(content));

         // This is a tracked query, so setting Size and Content below is recorded as a change and
         // is persisted when the context is saved.
         var contentData = await Context.PBSAttachmentContentSet.SingleOrDefaultAsync(t => t.Id == pbsSOWAttachmentId).ConfigureAwait(false);
         if (contentData == null)
         {
            // Covers an attachment created earlier in the same unit of work that is not yet in the
            // database.
            contentData = Context.ChangeTracker.Entries<PBSAttachmentContentData>()
               .FirstOrDefault(e => e.State == Microsoft.EntityFrameworkCore.EntityState.Added && e.Entity.Id == pbsSOWAttachmentId)?.Entity;
         }

         // An unknown id is ignored silently, with no exception thrown.
         if (contentData != null)
         {
            // Size follows the byte count. For example, a 2048-byte file stores Size 2048, and an
            // empty array stores Size 0, which LoadAsync later treats as no content.
            contentData.Size = content.Length;
            contentData.Content = content;
         }
      }

      /// <summary>
      /// Load the PBSSOWAttachment´s file content
      /// </summary>
      /// <param name="pbsSOWAttachment">The <see cref="PBSSOWAttachment"/> object content to load.</param>
      public async Task<PBSSOWAttachmentContent> LoadAsync(PBSSOWAttachment pbsSOWAttachment)
      {
         if (pbsSOWAttachment == null) throw new ArgumentNullException(nameof(pbsSOWAttachment));
         // A missing Size means no content was ever attached, so the database is not queried.
         if (!pbsSOWAttachment.Size.HasValue) return null;

         var result = await
            Context.PBSAttachmentContentSet.AsNoTracking()
               .FirstOrDefaultAsync(c => c.Id == pbsSOWAttachment.Id.Value && c.Size > 0)
               .ConfigureAwait(false);

         if (result == null) return null;

         return new PBSSOWAttachmentContent(result.Id, result.Content);
      }


      /// <summary>
      /// Copy PBS attachment to another PBS
      /// </summary>
      /// <param name="source">Source attachment</param>
      /// <param name="target">Target attachment</param>
      public async Task CopyContentAsync(PBSSOWAttachment source, PBSSOWAttachment target)
      {
         if (source == null) throw new ArgumentNullException(nameof(source));
         if (target == null) throw new ArgumentNullException(nameof(target));

         // The source is read without tracking because it is only read from.
         var sourceContent = await Context.PBSAttachmentContentSet
            .AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == source.Id.Value)
            .ConfigureAwait(false);

         // The target is tracked so the content assignment below is saved with the context.
         var targetContent = await Context.PBSAttachmentContentSet
            .FirstOrDefaultAsync(c => c.Id == target.Id.Value)
            .ConfigureAwait(false);

         if (targetContent == null)
         {
            // Lets content be copied into a target attachment that was added in this unit of work
            // and not yet saved.
            targetContent = Context.ChangeTracker.Entries<PBSAttachmentContentData>()
               .FirstOrDefault(e => e.State == Microsoft.EntityFrameworkCore.EntityState.Added && e.Entity.Id == target.Id.Value)?.Entity;
         }

         // If either side is missing, nothing is copied and no error is raised.
         if (targetContent != null && sourceContent != null)
         {
            targetContent.Content = sourceContent?.Content;
         }

      }


   }
}
