/*
 * Applies a batch of BOE updates to tasks. For each item it checks that the task exists,
 * optionally writes new BOE content for that task, and optionally stores a new attachment under a
 * name the task does not already use. The three repositories are fetched from the service provider
 * once per call and shared by every item. Each item runs in its own try block, so an error is
 * recorded as a failure under the item Id and processing continues. Steps already completed for a
 * failing item are not undone by this method.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateBatchTaskBOEService : ICreateBatchTaskBOEService
    {
        private readonly IServiceProvider provider;

        public CreateBatchTaskBOEService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<ContentBatchDomainResult> CreateBatchAsync(CreateInnerBatchTaskBOEData[] boeItems)
        {
            if (boeItems == null)
            {
                throw new ArgumentNullException(nameof(boeItems));
            }

            var repository = provider.GetService<ITaskBOERepository>();
            var attachmentRepository = provider.GetService<ITaskBOEAttachmentRepository>();
            var taskRepository = provider.GetService<ITaskRepository>();
            var success = new List<DomainContentSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach (var boe in boeItems)
            {
                try
                {
                    // The task must exist before anything is written. Otherwise the item fails
                    // with TaskNotFoundException and neither content nor attachment is touched.
                    if (await taskRepository.FindByAsync(boe.Task) == null)
                    {
                        throw new TaskNotFoundException(boe.Task);
                    }

                    TaskBOE entity = null;
                    // Content is only written to a BOE that already exists for the task. If there
                    // is none, the item fails; no BOE is created here.
                    if (boe.Content != null)
                    {
                        entity = await repository.FindByTaskAsync(boe.Task);

                        if (entity == null)
                        {
                            throw new TaskBOENotFoundException(boe.Task);
                        }

                        // Replace replaces the stored content outright. Every other option
                        // appends the new bytes after the existing bytes.
                        if (boe.Option == CreateInnerBatchTaskBOEData.DuplicateOption.Replace)
                        {
                            await repository.UpdateAsync(new TaskBOEContent(entity.Id, boe.Content));
                        }
                        else
                        {
                            byte[] newContent = boe.Content;

                            // When LoadAsync returns null, the new bytes are stored on their own.
                            // Example: stored bytes [1,2] followed by new bytes [3] are saved as
                            // [1,2,3].
                            var fileContent = await repository.LoadAsync(entity);
                            if (fileContent != null)
                            {
                                newContent = fileContent.Content.Concat(newContent).ToArray();
                            }

                            await repository.UpdateAsync(new TaskBOEContent(entity.Id, newContent));
                        }
                    }

                    TaskBOEAttachment attachment = null;
                    if (boe.Attachment != null)
                    {
                        string fileName = await GetFileName(boe.Task, boe.Attachment.FileName, attachmentRepository);

                        // The attachment gets a fresh id from EntityId.NextId, not the item Id.
                        // Its size is the content length, or null when Content is null.
                        attachment = TaskBOEAttachment.Factory.Create(EntityId.NextId(), boe.Task, fileName, boe.Attachment.Content?.Length);
                        // The attachment record is created first, and its id is then used to add
                        // the content.
                        await attachmentRepository.CreateAsync(attachment);

                        await attachmentRepository.AddContentAsync(attachment.Id, boe.Attachment.Content);
                    }

                    // An item with neither Content nor Attachment still counts as a success, with
                    // a null entity and a null attachment.
                    success.Add(new DomainContentSuccessResult(boe.Id, entity, attachment));

                    entity = null;
                    attachment = null;
                }
                catch (Exception ex)
                {
                    failed.Add(new DomainFailResult(new EntityId(boe.Id), ex.Message));
                }
            }

            return new ContentBatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }

        /// <summary>
        /// Finds a name that is not yet used for the task. It keeps asking NameExistsAsync and, on
        /// each clash, bumps a counter in parentheses placed before the extension. Example: if
        /// "report.pdf" exists it tries "report(1).pdf", then "report(2).pdf". A name without a dot
        /// has no extension, so "notes" becomes "notes(1)". A name that is free on the first check
        /// is returned unchanged.
        /// </summary>
        private async Task<string> GetFileName(EntityId task, string fileName, ITaskBOEAttachmentRepository repository)
        {
            var oldExtension = string.Empty;
            var indexStartCount = 0;
            var indexEndCount = 0;

            while (await repository.NameExistsAsync(task, fileName))
            {
                var dotIndex = fileName.LastIndexOf('.');
                oldExtension = dotIndex >= 0 ? fileName.Substring(dotIndex) : string.Empty;

                fileName = dotIndex >= 0 ? fileName.Substring(0, dotIndex) : fileName;

                indexStartCount = fileName.LastIndexOf('(');
                indexEndCount = fileName.LastIndexOf(')');

                // The counter is bumped only if there is a '(' before the last ')' and the text
                // between them parses as an int. Otherwise "(1)" is appended; for example,
                // "a(x).txt" becomes "a(x)(1).txt".
                if (indexStartCount >= 0 && indexEndCount > indexStartCount && int.TryParse(fileName.Substring(indexStartCount + 1, indexEndCount - indexStartCount - 1), out var count))
                {
                    fileName = fileName.Remove(indexStartCount);
                    fileName = fileName + "(" + (++count) + ")" + oldExtension;
                }
                else
                {
                    fileName = fileName + "(1)" + oldExtension;
                }
            }

            return fileName;
        }
    }
}
