/*
 * Stores and reads the BOE attachments of tasks in the attachment content set of an EF Core
 * context, converting between domain objects and data rows through snapshots. The read queries
 * project rows to metadata only (id, task, type, file name, size), so the content bytes stay out
 * of ordinary lookups. Bytes are written separately by AddContentAsync or CopyContentAsync and
 * read by Load. Create, delete and content changes only stage work in the shared context, and no
 * method here saves it, so callers must save afterwards. Several methods also inspect entities
 * that were added but not saved, so that a create followed by a name check or an upload in the
 * same context finds the new row.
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

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// The task and proposal queries and the name check filter on the BOE content type, while the
    /// lookups by id match on the id alone.
    /// </summary>
    public class TaskBOEAttachmentRepository : BaseContextProvider, ITaskBOEAttachmentRepository
    {
        public TaskBOEAttachmentRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public async Task CreateAsync(TaskBOEAttachment taskBOEAttachment)
        {
            if (taskBOEAttachment == null)
            {
                throw new ArgumentNullException(nameof(taskBOEAttachment));
            }

            // The converted row is only added to the context here; it reaches the database when
            // the caller saves.
            await Context.TaskAttachmentContentSet.AddAsync(DataHelper.GetData(taskBOEAttachment.GetSnapshot()));
        }

        public async Task DeleteAsync(TaskBOEAttachment taskBOEAttachment)
        {
            if (taskBOEAttachment == null)
            {
                throw new ArgumentNullException(nameof(taskBOEAttachment));
            }

            // The local set is checked first so that an attachment tracked in this context is
            // removed without a query. Otherwise a projected row without Content is fetched.
            // Removing that untracked instance attaches it by key and marks it deleted, so the
            // stored bytes are never loaded.
            var taskBOEAttachmentData = Context.TaskAttachmentContentSet.Local.FirstOrDefault(t => t.Id == taskBOEAttachment.Id.Value)
                                        ?? await Context.TaskAttachmentContentSet
                                            .Select(x => new TaskAttachmentContentData()
                                            {
                                                Id = x.Id,
                                                TaskDataId = x.TaskDataId, // work item
                                                Type = x.Type,
                                                FileName = x.FileName,
                                                Size = x.Size
                                            })
                                            .SingleOrDefaultAsync(t => t.Id == taskBOEAttachment.Id.Value);
            // An unknown id is ignored silently and does not raise an error.
            if (taskBOEAttachmentData != null)
                Context.TaskAttachmentContentSet.Remove(taskBOEAttachmentData);
        }

        /// <summary>
        /// The database part of the check compares names under the database collation. The pending
        /// part uses ordinal string equality.
        /// </summary>
        public async Task<bool> NameExistsAsync(Guid task, string fileName)
        {
            bool exists = await Context.TaskAttachmentContentSet
                .AsNoTracking()
                .AnyAsync(ta =>
                    ta.TaskDataId == task &&
                    ta.Type == (byte)ContentType.BOE &&
                    ta.FileName == fileName);

            if (exists)
            {
                return true;
            }

            // Rows that were added but not saved are invisible to the query above. For example,
            // two uploads of "a.pdf" to the same task before a save are caught on the second
            // upload.
            var local = Context.ChangeTracker.Entries<TaskAttachmentContentData>();

            return local.Any(e => e.State == EntityState.Added &&
                                  e.Entity.TaskDataId == task &&
                                  e.Entity.Type == (byte)ContentType.BOE &&
                                  e.Entity.FileName == fileName);
        }

        public async Task<TaskBOEAttachment> FindByAsync(Guid id)
        {
            // The database is queried before the local set, so a saved row takes precedence. The
            // projection leaves Content unset.
            var taskBOEAttachmentData = await Context.TaskAttachmentContentSet
                                            .Select(x => new TaskAttachmentContentData()
                                            {
                                                Id = x.Id,
                                                TaskDataId = x.TaskDataId, // work item
                                                Type = x.Type,
                                                FileName = x.FileName,
                                                Size = x.Size
                                            })
                                            .FirstOrDefaultAsync(boe => boe.Id == id);

            if (taskBOEAttachmentData == null)
            {
                // The fallback finds rows added in this context but not yet saved, as well as any
                // rows already tracked.
                taskBOEAttachmentData = Context.TaskAttachmentContentSet.Local.Select(x =>
                    new TaskAttachmentContentData()
                    {
                        Id = x.Id,
                        TaskDataId = x.TaskDataId, // work item
                        Type = x.Type,
                        FileName = x.FileName,
                        Size = x.Size
                    })
                    .FirstOrDefault(boe => boe.Id == id);
            }

            if (taskBOEAttachmentData == null)
            {
                return null;
            }

            // The domain object is rebuilt from the data row's snapshot.
            return TaskBOEAttachment.Factory.CreateFrom(taskBOEAttachmentData.GetSnapshot());
        }
        
        public async Task<IEnumerable<TaskBOEAttachment>> FindByTaskAsync(Guid taskId)
        {
            // Only saved rows are returned, not pending additions. The factory call in the last
            // Select runs on the client once the rows arrive.
            return await Context.TaskAttachmentContentSet
                .Select(x => new TaskAttachmentContentData()
                {
                    Id = x.Id,
                    TaskDataId = x.TaskDataId, // work item
                    Type = x.Type,
                    FileName = x.FileName,
                    Size = x.Size
                })
                .Where(boe => boe.TaskDataId == taskId && boe.Type == (byte)ContentType.BOE)
                .Select(boe => TaskBOEAttachment.Factory.CreateFrom(boe.GetSnapshot())).ToListAsync();
        }
        
        public async Task<IEnumerable<TaskBOEAttachment>> FindAllAsync(Guid proposal)
        {
            // The projection builds a stub TaskData that carries only the proposal id, so the
            // filter can follow the task's breakdown structure to its proposal in SQL.
            return await Context.TaskAttachmentContentSet
                .Include(boe => boe.TaskData)
                .ThenInclude(t => t.ProposalBreakdownStructure)
                .Select(x => new TaskAttachmentContentData()
                {
                    Id = x.Id,
                    TaskDataId = x.TaskDataId, // work item
                    Type = x.Type,
                    FileName = x.FileName,
                    Size = x.Size,
                    TaskData = new TaskData()
                    {
                        ProposalBreakdownStructure = new ProposalBreakdownStructureData()
                        {
                            ProposalDataId = x.TaskData.ProposalBreakdownStructure.ProposalDataId
                        }
                    }
                })
                .Where(boe => boe.TaskData.ProposalBreakdownStructure.ProposalDataId == proposal && boe.Type == (byte)ContentType.BOE)
                .Select(boe => TaskBOEAttachment.Factory.CreateFrom(boe.GetSnapshot())).ToListAsync();
        }

        /// <summary>
        /// Unlike the read methods, this lookup loads the full tracked row, so assigning to it
        /// marks the row modified. If no saved row matches, it falls back to a pending added entry.
        /// An unknown id is ignored.
        /// </summary>
        public async Task AddContentAsync(Guid taskBOEAttachmentId, byte[] content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            var taskBOEAttachmentData = await Context.TaskAttachmentContentSet.SingleOrDefaultAsync(t => t.Id == taskBOEAttachmentId) 
                                        ?? Context.ChangeTracker.Entries<TaskAttachmentContentData>()
                                            .FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == taskBOEAttachmentId)?.Entity; 


            if (taskBOEAttachmentData != null)
            {
                // Size follows the byte count, so a 2048-byte array stores Size 2048. An empty
                // array stores 0, which makes Load return null.
                taskBOEAttachmentData.Size = content.Length;
                taskBOEAttachmentData.Content = content;
            }
        }

        /// <summary>
        /// A null Size on the domain object means no content was uploaded, so the method returns
        /// null without querying.
        /// </summary>
        public async Task<TaskBOEAttachmentContent> Load(TaskBOEAttachment taskBOEAttachment)
        {
            if (taskBOEAttachment == null)
            {
                throw new ArgumentNullException(nameof(taskBOEAttachment));
            }

            if (taskBOEAttachment.Size == null)
            {
                return null;
            }

            // The row must also have a stored Size above zero. Because the query uses
            // AsNoTracking, the loaded bytes are not kept by the change tracker.
            var taskBOEAttachmentData = await Context.TaskAttachmentContentSet.AsNoTracking()
                .FirstOrDefaultAsync(c => c.Id == taskBOEAttachment.Id.Value && c.Size != null && c.Size > 0);

            if (taskBOEAttachmentData == null)
            {
                return null;
            }

            return new TaskBOEAttachmentContent((EntityId)taskBOEAttachmentData.Id, taskBOEAttachmentData.Content);
        }

        /// <summary>
        /// The source is looked up only among saved rows, while the target may be saved or pending.
        /// If either one is missing, nothing changes.
        /// </summary>
        public async Task CopyContentAsync(TaskBOEAttachment source, TaskBOEAttachment target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            TaskAttachmentContentData sourceContent = await Context.TaskAttachmentContentSet.FirstOrDefaultAsync(c => c.Id == source.Id.Value);

            TaskAttachmentContentData taskBOEAttachmentData = await Context.TaskAttachmentContentSet.FirstOrDefaultAsync(c => c.Id == target.Id.Value)
                                                              ?? Context.ChangeTracker.Entries<TaskAttachmentContentData>()
                                                                  .FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == target.Id.Value)?.Entity;

            if (taskBOEAttachmentData != null && sourceContent != null)
            {
                // The target takes the source's size along with its bytes, so Load's positive-size
                // check treats the copy the same way as the original.
                taskBOEAttachmentData.Size = sourceContent.Size;
                taskBOEAttachmentData.Content = sourceContent?.Content;
            }
        }
    }
}
