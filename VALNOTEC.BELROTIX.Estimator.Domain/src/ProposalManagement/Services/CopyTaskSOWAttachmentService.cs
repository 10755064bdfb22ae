/*
 * Copies a task SOW attachment onto another task. The repository is resolved from the provider on
 * each call. The factory builds a new attachment from the source with a freshly generated id and
 * the target task. The repository stores that record, then copies the source's content onto it.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    /// <summary>Defines the <see cref="CopyTaskSOWAttachmentService" /></summary>
    public sealed class CopyTaskSOWAttachmentService : ICopyTaskSOWAttachmentService
    {
        /// <summary>Defines the provider</summary>
        private readonly IServiceProvider provider;

        /// <summary>Initializes a new instance of the <see cref="CopyTaskSOWAttachmentService"/> class.</summary>
        /// <param name="provider">The provider<see cref="IServiceProvider"/></param>
        /// <returns>The <see cref="{CopyTaskSOWAttachmentService}"/></returns>
        public CopyTaskSOWAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        /// <summary>The CopyAsync</summary>
        /// <param name="sourceAttachment">The sourceAttachment<see cref="TaskSOWAttachment"/></param>
        /// <param name="targetTask">The targetTask<see cref="EntityId"/></param>
        /// <returns>The <see cref="Task{TaskSOWAttachment}"/></returns>
        public async Task<TaskSOWAttachment> CopyAsync(TaskSOWAttachment sourceAttachment, EntityId targetTask)
        {
            if (sourceAttachment is null)
                throw new ArgumentNullException(nameof(sourceAttachment));

            if (targetTask is null)
                throw new ArgumentNullException(nameof(targetTask));

            var attachmentRepository = provider.GetService<ITaskSOWAttachmentRepository>();
            // The copy gets a new id from EntityId.NextId rather than the source's id, so the
            // source and the copy are separate records.
            var attachment = TaskSOWAttachment.Factory.CopyFrom(sourceAttachment, EntityId.NextId(), targetTask);

            await attachmentRepository.CreateAsync(attachment);
            // This runs only after CreateAsync has finished. If it throws, the record created
            // above stays in place, because nothing here removes it.
            await attachmentRepository.CopyContentAsync(sourceAttachment, attachment);

            return attachment;
        }
    }
}
