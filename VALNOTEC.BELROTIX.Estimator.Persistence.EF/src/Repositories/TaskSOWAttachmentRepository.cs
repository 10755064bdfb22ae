/*
 * Maps statement-of-work attachments between the domain model and the context's attachment-content
 * set, which also holds rows of other content types that are told apart by the Type column. Writes
 * only stage changes on the context through adds, removes and property updates, and the shown code
 * never saves them, so they persist only when the shared context is saved. Metadata reads project
 * the rows without their Content bytes, and only Load and CopyContentAsync read stored bytes.
 * Several lookups fall back to entities tracked as Added, so an attachment created in the same
 * unit of work can be name-checked and given content before it is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Every method works through the single EstimatorDatabaseContext handed to the base class, so
    /// all staged changes share that context's unit of work.
    /// </summary>
    public class TaskSOWAttachmentRepository : BaseContextProvider, ITaskSOWAttachmentRepository
    {
        public TaskSOWAttachmentRepository(EstimatorDatabaseContext context) : base(context)
        {
        }


        public async Task CreateAsync(TaskSOWAttachment taskSOWAttachment)
        {
            if (taskSOWAttachment == null)
            {
                throw new ArgumentNullException(nameof(taskSOWAttachment));
            }
            // The domain object is turned into a snapshot and then into a data row, and AddAsync
            // only marks that row Added.
            await this.Context.TaskAttachmentContentSet.AddAsync(DataHelper.GetData(taskSOWAttachment.GetSnapshot()));
        }

        public async Task DeleteAsync(TaskSOWAttachment taskSOWAttachment)
        {
            if (taskSOWAttachment == null)
            {
                throw new ArgumentNullException(nameof(taskSOWAttachment));
            }
            // The Local set is checked first so an instance the context already tracks is the one
            // removed. Otherwise a stub without Content is built from the database so the delete
            // does not load the bytes, and Remove marks it Deleted by key. An unknown id changes
            // nothing.
            var taskAttachmentData = this.Context.TaskAttachmentContentSet.Local.FirstOrDefault(t => t.Id == taskSOWAttachment.Id.Value)
                 ?? await this.Context.TaskAttachmentContentSet
                 .Select(x => new TaskAttachmentContentData()
                 {
                     Id = x.Id,
                     TaskDataId = x.TaskDataId,
                     Type = x.Type,
                     FileName = x.FileName,
                     Size = x.Size
                 })
                .SingleOrDefaultAsync(t => t.Id == taskSOWAttachment.Id.Value);
            if (taskAttachmentData != null)
                this.Context.TaskAttachmentContentSet.Remove(taskAttachmentData);
        }

        public async Task<bool> NameExistsAsync(Guid task, string fileName)
        {
            // Returns true if a saved SOW row or a pending Added SOW entity on the same task
            // already uses this file name. Rows of other content types never count as a clash.
            return await this.Context.TaskAttachmentContentSet
                .AsNoTracking()
                .AnyAsync(ta => ta.TaskDataId == task && ta.Type == (int)ContentType.SOW && ta.FileName == fileName)
                ||
                this.Context.ChangeTracker.Entries<TaskAttachmentContentData>()
                .Any(e => e.State == EntityState.Added &&  e.Entity.TaskDataId == task && e.Entity.Type == (int)ContentType.SOW && e.Entity.FileName == fileName);
        }

        public async Task<TaskSOWAttachment> FindByAsync(Guid id)
        {
            // There is no Type filter here, so an id of any content type is returned as a SOW
            // attachment. The database is searched first, and then the Local set is searched so
            // unsaved attachments can be found too.
            var taskAttachment = await this.Context.TaskAttachmentContentSet
                .Select(x => new TaskAttachmentContentData()
                {
                    Id = x.Id,
                    TaskDataId = x.TaskDataId,
                    Type = x.Type,
                    FileName = x.FileName,
                    Size = x.Size
                })
                .FirstOrDefaultAsync(sow => sow.Id == id);
            if (taskAttachment == null)
            {
                taskAttachment = this.Context.TaskAttachmentContentSet
                .Local
                .Select(x => new TaskAttachmentContentData()
                {
                    Id = x.Id,
                    TaskDataId = x.TaskDataId,
                    Type = x.Type,
                    FileName = x.FileName,
                    Size = x.Size
                })
                .FirstOrDefault(sow => sow.Id == id); ;
            }
            return taskAttachment == null ? null : TaskSOWAttachment.Factory.CreateFrom(taskAttachment.GetSnapshot());
        }

        public async Task<IEnumerable<TaskSOWAttachment>> FindAllAsync(Guid proposal)
        {
            // The nested TaskData in the projection carries only ProposalDataId, which is just
            // enough for the Where to filter by proposal without loading the task or its content.
            return await this.Context.TaskAttachmentContentSet
                 .Include(sow => sow.TaskData)
                        .ThenInclude(t => t.ProposalBreakdownStructure)
                 .Select(x => new TaskAttachmentContentData()
                 {
                     Id = x.Id,
                     TaskDataId = x.TaskDataId,
                     Type = x.Type,
                     FileName = x.FileName,
                     Size = x.Size,
                     TaskData = new TaskData()
                     {
                         ProposalBreakdownStructure = new ProposalBreakdownStructureData() {
                             ProposalDataId = x.TaskData.ProposalBreakdownStructure.ProposalDataId,
                         },
                     },
                             
                 })
                 .Where(sow => sow.TaskData.ProposalBreakdownStructure.ProposalDataId == proposal && sow.Type == (int)ContentType.SOW)
                 .Select(sow => TaskSOWAttachment.Factory.CreateFrom(sow.GetSnapshot()))
                 .ToListAsync();
        }

        public async Task<IEnumerable<TaskSOWAttachment>> FindByTaskAsync(Guid taskId)
        {
            // Returns only the SOW-type metadata rows of one task, and an unknown task id gives an
            // empty list.
            return await this.Context.TaskAttachmentContentSet
                 .Select(x => new TaskAttachmentContentData()
                 {
                     Id = x.Id,
                     TaskDataId = x.TaskDataId,
                     Type = x.Type,
                     FileName = x.FileName,
                     Size = x.Size
                 })
                 .Where(sow => sow.TaskDataId == taskId && sow.Type == (int)ContentType.SOW)
                 .Select(sow => TaskSOWAttachment.Factory.CreateFrom(sow.GetSnapshot()))
                 .ToListAsync();
        }

        public async Task AddContentAsync(Guid taskSOWAttachmentId, byte[] content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            // The full row is loaded as a tracked entity so the property changes below are saved
            // with the context. If no saved row matches, an Added entity is used instead, and an
            // unknown id is ignored. For example, a 2048-byte array sets Size to 2048.
            var proposalData = await this.Context.TaskAttachmentContentSet.SingleOrDefaultAsync(t => t.Id == taskSOWAttachmentId)
                 ?? this.Context.ChangeTracker.Entries<TaskAttachmentContentData>().FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == taskSOWAttachmentId)?.Entity;
            if (proposalData != null)
            {
                proposalData.Size = content.Length;
                proposalData.Content = content;
            }
        }

        public async Task<TaskSOWAttachmentContent> Load(TaskSOWAttachment taskSOWAttachment)
        {
            if (taskSOWAttachment == null)
            {
                throw new ArgumentNullException(nameof(taskSOWAttachment));
            }
            // A missing Size is taken to mean no content was ever stored, so null is returned
            // without a database query.
            if (!taskSOWAttachment.Size.HasValue)
            {
                return null;
            }

            // Only saved rows with a Size above zero qualify, so a zero-length upload or an
            // attachment that is still unsaved gives null.
            var taskAttachmentData = await this.Context.TaskAttachmentContentSet
                .AsNoTracking()
                .FirstOrDefaultAsync(c => c.Id == taskSOWAttachment.Id.Value && c.Size != null && c.Size > 0);
            return taskAttachmentData == null ? null : new TaskSOWAttachmentContent(taskAttachmentData.Id, taskAttachmentData.Content);
        }

        public async Task CopyContentAsync(TaskSOWAttachment source, TaskSOWAttachment target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            // The source must be a saved row, while the target may also be an Added entity. If
            // either one is missing, the call does nothing.
            var sourceContent = await Context.TaskAttachmentContentSet.FirstOrDefaultAsync(c => c.Id == source.Id.Value);
            var targetDataObject=await Context.TaskAttachmentContentSet.FirstOrDefaultAsync(c => c.Id == target.Id.Value)
                  ?? this.Context.ChangeTracker.Entries<TaskAttachmentContentData>().FirstOrDefault(e => e.State == EntityState.Added && e.Entity.Id == target.Id.Value)?.Entity;
            if (targetDataObject != null && sourceContent != null)
            {
                // Only the Content bytes are assigned to the tracked target.
                targetDataObject.Content = sourceContent?.Content;
            }
        }
    }
}
