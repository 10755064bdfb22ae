/*
 * Copies one task BOE attachment onto another task. On each call the repository is resolved from
 * the injected provider, and a copy is built with a newly generated id and the target task. That
 * record is stored, and then the repository copies the stored content from the source attachment
 * to the new one. The new attachment is returned.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyTaskBOEAttachmentService : ICopyTaskBOEAttachmentService
    {
        #region Members

        private readonly IServiceProvider provider;

        #endregion


        #region Constructors

        public CopyTaskBOEAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        #endregion

        #region ICopyTaskBOEAttachmentService Members

        public async Task<TaskBOEAttachment> CopyAsync(TaskBOEAttachment sourceAttachment, EntityId targetTask)
        {
            if (sourceAttachment == null)
            {
                throw new ArgumentNullException(nameof(sourceAttachment));
            }

            if (targetTask == null)
            {
                throw new ArgumentNullException(nameof(targetTask));
            }

            var attachmentRepository = provider.GetService<ITaskBOEAttachmentRepository>();
            // The copy gets a fresh id from EntityId.NextId, so the source attachment stays as it
            // is and both exist side by side.
            var attachment = TaskBOEAttachment.Factory.CopyFrom(sourceAttachment, EntityId.NextId(), targetTask);

            // The record is created first, and CopyContentAsync then receives that already created
            // entity as the target for the content.
            await attachmentRepository.CreateAsync(attachment);
            await attachmentRepository.CopyContentAsync(sourceAttachment, attachment);

            return attachment;
        }

        #endregion
    }
}
