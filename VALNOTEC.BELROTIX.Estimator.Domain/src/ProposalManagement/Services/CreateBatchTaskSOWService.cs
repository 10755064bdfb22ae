/*
 * Applies a batch of statement-of-work updates to tasks, handling each item independently and
 * returning the successes and the failures together. Repositories are taken from the injected
 * service provider once per batch and shared by every item. For each item, the task must exist.
 * Text content is then either replaced or appended onto the task's existing SOW record. An
 * optional attachment is stored under a file name that does not clash with existing attachments on
 * that task.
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
    public sealed class CreateBatchTaskSOWService : ICreateBatchTaskSOWService
    {
        private readonly IServiceProvider provider;

        public CreateBatchTaskSOWService(IServiceProvider provider)
        {
            this.provider = (provider ?? throw new ArgumentNullException(nameof(provider)));
        }

        /// <summary>
        /// Throws only for a null array; per-item errors are collected instead, so the loop always
        /// runs through every item.
        /// </summary>
        public async Task<ContentBatchDomainResult> CreateBatchAsync(CreateInnerBatchTaskSOWData[] sowItems)
        {
            if (sowItems is null)
            {
                throw new ArgumentNullException(nameof(sowItems));
            }
            var repository = this.provider.GetService<ITaskSOWRepository>();
            var attachmentRepository = this.provider.GetService<ITaskSOWAttachmentRepository>();
            var taskRepository = this.provider.GetService<ITaskRepository>();

            var success = new List<DomainContentSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach (var sow in sowItems)
            {
                try
                {
                    // A missing task is thrown and caught below, so it becomes a failed entry for
                    // this item rather than stopping the batch.
                    if (await taskRepository.FindByAsync(sow.Task) is null)
                    {
                        throw new TaskNotFoundException(sow.Task);
                    }

                    TaskSOW element = null;

                    // Content can only update an SOW record that already exists for the task; none
                    // is created here.
                    if (sow.Content != null)
                    {
                        element = await repository.FindByTaskAsync(sow.Task);
                        if (element is null)
                        {
                            throw new TaskSOWNotFoundException(sow.Task);
                        }

                        if (sow.Option == CreateInnerBatchTaskSOWData.DuplicateOption.Replace)
                        {
                            await repository.UpdateAsync(new TaskSOWContent(element.Id, sow.Content));
                        }
                        else
                        {
                            // Any other option appends: the stored content comes first and the new
                            // content follows, and new content is stored alone when nothing was
                            // loaded.
                            var newContent = sow.Content;
                            var existingContent = await repository.LoadAsync(element);
                            if (existingContent != null)
                            {
                                newContent = existingContent.Content.Concat(newContent).ToArray();
                            }

                            await repository.UpdateAsync(new TaskSOWContent(element.Id, newContent));
                        }
                    }

                    TaskSOWAttachment attachment = null;
                    if (sow.Attachment != null)
                    {
                        var fileName = await this.GetFileName(sow.Task, sow.Attachment.FileName, attachmentRepository);
                        attachment = TaskSOWAttachment.Factory.Create(
                            EntityId.NextId(),
                            sow.Task,
                            fileName,
                            sow.Attachment.Content?.Length);
                        // The metadata record is created before its content is added. If adding
                        // content throws, the item is reported failed even though the record and
                        // any content update above were already written.
                        await attachmentRepository.CreateAsync(attachment);
                        await attachmentRepository.AddContentAsync(attachment.Id, sow.Attachment.Content);
                    }                   

                    // element stays null when the item carried no content, and attachment stays
                    // null when it had none.
                    success.Add(new DomainContentSuccessResult(
                        sow.Id,
                        element,
                        attachment));

                    element = null;
                    attachment = null;
                }
                catch (Exception ex)
                {
                    // Only the exception message is kept, keyed by the item's own id.
                    failed.Add(new DomainFailResult(new EntityId(sow.Id), ex.Message));
                }
            }

            return new ContentBatchDomainResult()
            {
                Success = success,
                Failed = failed
            };
        }


        /// <summary>
        /// Builds a candidate name and asks the repository again on every pass, until no attachment
        /// on the task has that name. For example, if report.pdf exists, the extension .pdf is
        /// split off and the name becomes report(1).pdf.
        /// </summary>
        private async Task<string> GetFileName(EntityId task, string fileName, ITaskSOWAttachmentRepository repository)
        {
            string extension = string.Empty;
            int open = 0;
            int close = 0;
            while (await repository.NameExistsAsync(task, fileName))
            {
                int dot = fileName.LastIndexOf('.');
                extension = dot >= 0 ? fileName.Substring(dot) : string.Empty;
                fileName = dot >= 0 ? fileName.Substring(0, dot) : fileName;

                open = fileName.LastIndexOf('(');
                close = fileName.LastIndexOf(')');

                // A trailing numeric suffix is incremented, so report(1) becomes report(2).
                if (open >= 0 && close > open && int.TryParse(fileName.Substring(open + 1, close - open - 1), out int n))
                {
                    fileName = fileName.Remove(open);
                    fileName = fileName + "(" + (++n) + ")" + extension;
                }
                else
                {
                    // Names with no parentheses, or with non-numeric ones, gain (1), so a(b).txt
                    // becomes a(b)(1).txt.
                    fileName += "(1)" + extension;
                }
            }

            return fileName;
        }
    }
}
