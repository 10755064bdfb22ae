/*
 * Reads and writes BOE-type task content records through an Entity Framework context, turning
 * TaskContentData rows into TaskBOE domain objects. Metadata lookups project only Id, TaskDataId,
 * Type and Size, so the content bytes are not read; LoadAsync reads the bytes separately. Most
 * lookups check entities the context already tracks before querying the database, so records added
 * but not yet saved can still be found. Create, update and copy only change tracked entities and
 * nothing here saves them, so the caller must save the context afterward.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class TaskBOERepository : BaseContextProvider, ITaskBOERepository
    {
        public TaskBOERepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns the first BOE content belonging to the task, or null. The Local set holds
        /// tracked entities, including Added ones, so an unsaved record is found before any
        /// database round trip. The projection builds new objects, so the result is not the tracked
        /// entity.
        /// </summary>
        public virtual async Task<TaskBOE> FindByTaskAsync(Guid taskId)
        {
            // try to find data in the local cache
            var result = Context.TaskContentSet.Local.Select(x => new TaskContentData { Id = x.Id, TaskDataId = x.TaskDataId, Type = x.Type, Size = x.Size })
                                                     .FirstOrDefault(t => t.TaskDataId == taskId && t.Type == (int)Data.Proposal.ContentType.BOE);

            if (result == null)
            {
                result = await Context.TaskContentSet
                        .Include(t => t.TaskData)
                        .Select(x => new TaskContentData { Id = x.Id, TaskDataId = x.TaskDataId, Type = x.Type, Size = x.Size })
                        .FirstOrDefaultAsync(t => t.TaskDataId == taskId && t.Type == (int)Data.Proposal.ContentType.BOE);
            }

            return result == null
                ? null
                : TaskBOE.Factory.CreateFrom(result.GetSnapshot());
        }

        /// <summary>
        /// Works like FindByTaskAsync but matches the content's own Id. A record with that Id but
        /// another Type gives null.
        /// </summary>
        public async Task<TaskBOE> FindByIdAsync(Guid id)
        {
            // try to find data in the local cache
            var result = Context.TaskContentSet.Local.Select(x => new TaskContentData { Id = x.Id, TaskDataId = x.TaskDataId, Type = x.Type, Size = x.Size })
                                                     .FirstOrDefault(t => t.Id == id && t.Type == (int)Data.Proposal.ContentType.BOE);

            if (result == null)
            {
                result = await Context.TaskContentSet
                    .Select(x => new TaskContentData { Id = x.Id, TaskDataId = x.TaskDataId, Type = x.Type, Size = x.Size })
                    .FirstOrDefaultAsync(t => t.Id == id && t.Type == (int)Data.Proposal.ContentType.BOE);
            }

            return result == null
                ? null
                : TaskBOE.Factory.CreateFrom(result.GetSnapshot());
        }

        public async Task CreateAsync(TaskBOE taskBOE)
        {
            if (taskBOE == null)
            {
                throw new ArgumentNullException(nameof(taskBOE));
            }

            await Context.TaskContentSet.AddAsync(taskBOE.GetSnapshot().GetData());
        }

        public async Task UpdateAsync(TaskBOEContent content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            // This query only sees rows already in the database. A record added in this context
            // but not yet saved is missing there, so the change tracker's Added entries are
            // searched next.
            var contentData = await Context.TaskContentSet.FirstOrDefaultAsync(c => c.Id == content.OwnerId.Value);

            if (contentData == null)
            {
                contentData = Context.ChangeTracker.Entries<TaskContentData>()
                    .FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == content.OwnerId.Value)?.Entity;
            }

            if (contentData == null)
            {
                throw new TaskBOENotFoundException(content.OwnerId);
            }

            // Size follows the byte count; a 2048-byte array gives Size 2048. The entity is
            // tracked, so the change is written on the next save.
            contentData.Size = content.Content.LongLength;
            contentData.Content = content.Content;
        }

        /// <summary>
        /// Only the database is queried, so unsaved records are left out. The projection builds a
        /// stub TaskData that carries just the ProposalDataId, which is enough for the filter that
        /// follows.
        /// </summary>
        public async Task<IEnumerable<TaskBOE>> FindAllAsync(Guid proposal)
        {
            return await Context.TaskContentSet
                                       .Include(t => t.TaskData).ThenInclude(t => t.ProposalBreakdownStructure)
                                       .Select(x => new TaskContentData {
                                           Id = x.Id, TaskDataId = x.TaskDataId, Type = x.Type, Size = x.Size,
                                           TaskData = new TaskData {
                                               ProposalBreakdownStructure = new ProposalBreakdownStructureData {
                                                   ProposalDataId = x.TaskData.ProposalBreakdownStructure.ProposalDataId
                                               }
                                           }
                                       })
                                       .Where(t => t.TaskData.ProposalBreakdownStructure.ProposalDataId == proposal &&
                                                        t.Type == (int)Data.Proposal.ContentType.BOE)
                                       .Select(t => TaskBOE.Factory.CreateFrom(t.GetSnapshot()))
                                       .ToListAsync();
        }

        public async Task<TaskBOEContent> LoadAsync(TaskBOE taskBOE)
        {
            if (taskBOE == null)
            {
                throw new ArgumentNullException(nameof(taskBOE));
            }

            // A null Size means there is no content, so null is returned without any lookup.
            if (taskBOE.Size == null)
            {
                return null;
            }

            // attempt to find the content data in the context
            var content = Context.ChangeTracker.Entries<TaskContentData>()
                .Any(e => (e.State == EntityState.Modified || e.State == EntityState.Added) && e.Entity.Id == taskBOE.Id.Value)
                ? (Context.ChangeTracker.Entries<TaskContentData>()
                    .FirstOrDefault(e => (e.State == EntityState.Modified || e.State == EntityState.Added)
                                      && e.Entity.Id == taskBOE.Id.Value && e.Entity.Size != null && e.Entity.Size > 0))?.Entity
                : await Context.TaskContentSet
                        .AsNoTracking()
                        .FirstOrDefaultAsync(c => c.Id == taskBOE.Id.Value && c.Size != null && c.Size > 0);

            return content == null ? null : new TaskBOEContent(content.Id, content.Content);
        }

        public async Task CopyContentAsync(TaskBOE source, TaskBOE target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // Both entities come from the database and are tracked. Only the target falls back to
            // Added entries, so a source that is not yet saved is not found and nothing is copied.
            var sourceContent = await Context.TaskContentSet.FirstOrDefaultAsync(c => c.Id == source.Id.Value);
            var targetContent = await Context.TaskContentSet.FirstOrDefaultAsync(c => c.Id == target.Id.Value);

            if (targetContent == null)
            {
                targetContent = Context.ChangeTracker.Entries<TaskContentData>()
                    .FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == target.Id.Value)?.Entity;
            }

            // If the target is missing or the source has no content, the call does nothing and the
            // target keeps its current bytes. Otherwise the copied Content and Size are saved with
            // the target on the next save.
            if (targetContent != null)
            {
                if (sourceContent?.Content != null)
                {
                    targetContent.Content = sourceContent?.Content;
                    targetContent.Size = sourceContent?.Size;
                }
            }
        }
    }
}
