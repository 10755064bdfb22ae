/*
 * Creates a batch of SOW attachments for one task and records each item's outcome rather than
 * stopping at the first error. For each item it picks a file name that is not yet used on the
 * task, builds the entity with the caller's id and the content length, stores it and then adds its
 * content. Successes and failures, each failure with its exception message, are returned together
 * in one BatchDomainResult. CreateInnerBatchTaskSOWAttachmentData carries the id, the name and the
 * optional content of each item.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;

    /// <summary>Defines the <see cref="CreateInnerBatchTaskSOWAttachmentData" /></summary>
    public sealed class CreateInnerBatchTaskSOWAttachmentData
    {
        /// <summary>Initializes a new instance of the <see cref="CreateInnerBatchTaskSOWAttachmentData"/> class.</summary>
        /// <param name="id">The id<see cref="EntityId"/></param>
        /// <param name="fileName">The fileName<see cref="string"/></param>
        /// <param name="content">The content<see cref="byte[]"/></param>
        /// <returns>The <see cref="{CreateInnerBatchTaskSOWAttachmentData}"/></returns>
        public CreateInnerBatchTaskSOWAttachmentData(
            EntityId id,
            string fileName,
            byte[] content = null)
        {
            // Only fileName is null-checked here; id is stored as given.
            Id = id;
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            // Content may be null; the service then passes a null length to the factory.
            Content = content;
        }

        /// <summary>Gets the Id</summary>
        public EntityId Id { get; private set; }

        /// <summary>Gets the FileName</summary>
        public string FileName { get; private set; }

        /// <summary>Gets the Content</summary>
        public byte[] Content { get; private set; }
    }

    /// <summary>Defines the <see cref="CreateBatchTaskSOWAttachmentService" /></summary>
    public sealed class CreateBatchTaskSOWAttachmentService : ICreateBatchTaskSOWAttachmentService
    {
        /// <summary>Defines the provider</summary>
        private readonly IServiceProvider provider;

        /// <summary>Initializes a new instance of the <see cref="CreateBatchTaskSOWAttachmentService"/> class.</summary>
        /// <param name="provider">The provider<see cref="IServiceProvider"/></param>
        /// <returns>The <see cref="{CreateBatchTaskSOWAttachmentService}"/></returns>
        public CreateBatchTaskSOWAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>The CreateBatchAsync</summary>
        /// <param name="taskId">The taskId<see cref="EntityId"/></param>
        /// <param name="attachments">The attachments<see cref="CreateInnerBatchTaskSOWAttachmentData[]"/></param>
        /// <returns>The <see cref="Task{BatchDomainResult}"/></returns>
        public async Task<BatchDomainResult> CreateBatchAsync(EntityId taskId, CreateInnerBatchTaskSOWAttachmentData[] attachments)
        {
            if (taskId is null)
                throw new ArgumentNullException(nameof(taskId));
            if (attachments is null)
                throw new ArgumentNullException(nameof(attachments));

            var taskSOWAttachmentRepository = provider.GetService<ITaskSOWAttachmentRepository>();
            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            // Items are processed one at a time, so an earlier item's name is already stored when
            // a later item checks for duplicates. Two items named "a.txt" therefore become "a.txt"
            // and "a(1).txt".
            foreach (var item in attachments)
            {
                try
                {
                    // The free name is found before the entity is created; the name check and the
                    // insert are separate awaits.
                    var fileName = await GetFileName(taskId, item.FileName, taskSOWAttachmentRepository);

                    var entity = TaskSOWAttachment.Factory.Create(
                        item.Id,
                        taskId,
                        fileName,
                        item.Content?.Length);

                    await taskSOWAttachmentRepository.CreateAsync(entity);

                    // Content is added after the record exists. If this call throws, the item is
                    // reported as failed, but the record created above is not removed.
                    await taskSOWAttachmentRepository.AddContentAsync(entity.Id, item.Content);

                    success.Add(new DomainSuccessResult(entity, null));
                }
                catch (Exception ex)
                {
                    // Any exception is caught, and the failure is keyed by the caller-supplied id
                    // with only the exception message kept.
                    failed.Add(new DomainFailResult(item.Id, ex.Message));
                }
            }

            return new BatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }
        /// <summary>The GetFileName</summary>
        /// <param name="task">The task<see cref="EntityId"/></param>
        /// <param name="fileName">The fileName<see cref="string"/></param>
        /// <param name="repository">The repository<see cref="ITaskSOWAttachmentRepository"/></param>
        /// <returns>The <see cref="Task{string}"/></returns>
        private async Task<string> GetFileName(EntityId task, string fileName, ITaskSOWAttachmentRepository repository)
        {
            var extension = string.Empty;
            var firstIndex = 0;
            var lastIndex = 0;

            // The loop ends only when the repository reports the name as free. Each pass splits
            // off the extension again and bumps or adds a "(n)" suffix.
            while (await repository.NameExistsAsync(task, fileName))
            {
                var dotIndex = fileName.LastIndexOf('.');
                // The last dot marks the extension, so "a.b.txt" keeps ".txt". A name with no dot
                // has an empty extension, so "notes" becomes "notes(1)".
                extension = dotIndex >= 0 ? fileName.Substring(dotIndex) : string.Empty;
                fileName = dotIndex >= 0 ? fileName.Substring(0, dotIndex) : fileName;

                firstIndex = fileName.LastIndexOf('(');
                lastIndex = fileName.LastIndexOf(')');

                // This branch needs a ")" after the last "(" with an integer between them. Trace
                // for "report(1).pdf": the base is "report(1)", "(" is at 6 and ")" at 8, and "1"
                // parses. The suffix is cut at 6, giving "report(2).pdf". "a(b).txt" fails to
                // parse and becomes "a(b)(1).txt".
                if (lastIndex > firstIndex && int.TryParse(fileName.Substring(firstIndex + 1, lastIndex - firstIndex - 1), out int num))
                {
                    fileName = fileName.Remove(firstIndex);
                    fileName = fileName + "(" + ++num + ")" + extension;
                }
                else
                {
                    // "report.pdf" has no parentheses: both indexes are -1, so the condition is
                    // false and the result is "report(1).pdf".
                    fileName = fileName + "(1)" + extension;
                }
            }

            return fileName;
        }
    }
}
