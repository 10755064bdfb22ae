/*
 * Copies one BOE attachment to another PBS and returns the copy. The factory builds the new
 * attachment from the source, giving it an id from EntityId.NextId and the target PBS. The
 * repository, fetched from the provider on every call, first stores that record and then copies
 * the source's stored content onto it.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using ValueObjects = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyPBSBOEAttachmentService : ICopyPBSBOEAttachmentService
    {
        private readonly IServiceProvider provider;

        public CopyPBSBOEAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        }

        public async Task<PBSBOEAttachment> CopyAsync(PBSBOEAttachment sourceAttachment, ValueObjects.EntityId targetPBS)
        {
            if (sourceAttachment == null)
            {
                throw new ArgumentNullException(nameof(sourceAttachment));
            }

            if (targetPBS == null)
            {
                throw new ArgumentNullException(nameof(targetPBS));
            }

            var attachmentRepository = provider.GetService<IPBSBOEAttachmentRepository>();
           
            var attachment = PBSBOEAttachment.Factory.CopyFrom(sourceAttachment, ValueObjects.EntityId.NextId(), targetPBS);
           
            // The copy's record is stored before its content is copied in, so the copy step always
            // targets an entity that has already been created.
            await attachmentRepository.CreateAsync(attachment);           
            await attachmentRepository.CopyContentAsync(sourceAttachment, attachment);

            return attachment;
        }
               
    }
}
