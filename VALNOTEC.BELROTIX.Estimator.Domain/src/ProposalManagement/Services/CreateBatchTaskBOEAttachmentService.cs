/*
 * Creates several attachments on one task in a single call and reports the outcome of each one.
 * For every input item, a file name not yet used in the task is chosen, the attachment record is
 * created with that name and the content size, and then the bytes are added. Items are handled one
 * after another, and a failure on one item does not stop the rest. The method returns the
 * successful entities and the failed ids with their messages as one BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Input for one batch item: the id the new attachment will receive, the wanted file name,
    /// which must not be null, and optional content bytes.
    /// </summary>
    public sealed class CreateInnerBatchTaskBOEAttachmentData
    {
        #region Constructors

        public CreateInnerBatchTaskBOEAttachmentData(EntityId id, string fileName, byte[] content = null)
        {
            Id = id;
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Content = content;
        }

        #endregion

        #region Properties

        public EntityId Id { get; private set; }

        public string FileName { get; private set; }

        public byte[] Content { get; private set; }

        #endregion
    }

    public sealed class CreateBatchTaskBOEAttachmentService : ICreateBatchTaskBOEAttachmentService
    {
        #region Members

        private readonly IServiceProvider provider;

        #endregion

        #region Constructors

        public CreateBatchTaskBOEAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        #endregion

        #region ICreateBatchTaskBOEAttachmentService Members

        public async Task<BatchDomainResult> CreateBatchAsync(EntityId taskId, CreateInnerBatchTaskBOEAttachmentData[] attachments)
        {
            if (taskId == null)
            {
                throw new ArgumentNullException(nameof(taskId));
            }

            if (attachments == null)
            {
                throw new ArgumentNullException(nameof(attachments));
            }

            var taskAttachmentRepository = provider.GetService<ITaskBOEAttachmentRepository>();

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach (var attachment in attachments)
            {
                // Each item has its own try block, so an exception from the name lookup, the
                // creation or the content upload is recorded and the loop goes on to the next
                // item.
                try
                {
                    var newFileName = await GetFileName(taskId, attachment.FileName, taskAttachmentRepository);
                    // The size is Content.LongLength; when no content was supplied, the size is
                    // passed as null.
                    var entity = TaskBOEAttachment.Factory.Create(attachment.Id, taskId, newFileName, attachment.Content?.LongLength);

                    await taskAttachmentRepository.CreateAsync(entity);
                    await taskAttachmentRepository.AddContentAsync((Guid)entity.Id, attachment.Content);

                    success.Add(new DomainSuccessResult(entity));
                }
                catch (Exception exception)
                {
                    // The failed entry keeps the caller-supplied id and only the exception
                    // message.
                    failed.Add(new DomainFailResult(new EntityId((Guid)attachment.Id), exception.Message));
                }
            }

            return new BatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }

        #endregion

        /// <summary>
        /// Asks the repository in a loop whether the name is taken in this task, adding or raising
        /// a counter in parentheses before the extension each time. Example: if report.pdf exists
        /// it tries report(1).pdf; if that exists too, the text between the last '(' and the last
        /// ')' is 1, so the next try is report(2).pdf. A name that is free at the start is returned
        /// unchanged.
        /// </summary>
        private async Task<String> GetFileName(EntityId task, string fileName, ITaskBOEAttachmentRepository repository)
        {
            string extension = String.Empty;
            Int32 startPosition = 0, endPosition = 0;

            while ((await repository.NameExistsAsync((Guid)task, fileName)))
            {
                var dotPosition = fileName.LastIndexOf('.');
                // The extension is split off at the last dot on every pass and put back after the
                // counter; a name without a dot, such as notes, becomes notes(1).
                extension = dotPosition >= 0 ? fileName.Substring(dotPosition) : String.Empty;
                fileName = dotPosition >= 0 ? fileName.Substring(0, dotPosition) : fileName;
                startPosition = fileName.LastIndexOf('(');
                endPosition = fileName.LastIndexOf(')');

                // Only a numeric counter is raised; if the parentheses hold other text, as in
                // plan(a).txt, a new (1) is appended instead, giving plan(a)(1).txt.
                if (endPosition > startPosition && Int32.TryParse(fileName.Substring((startPosition + 1), (endPosition - startPosition - 1)), out Int32 number))
                {
                    fileName = fileName.Remove(startPosition);
                    fileName = $"{fileName}({++number}){extension}";
                }
                else
                {
                    fileName = $"{fileName}(1){extension}";
                }
            }

            return fileName;
        }
    }
}
