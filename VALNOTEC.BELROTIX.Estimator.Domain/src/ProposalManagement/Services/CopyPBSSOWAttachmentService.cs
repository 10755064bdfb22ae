/*
 * Copies a SOW attachment from one PBS to another. The copy gets a newly generated id and the
 * target PBS, set by the factory from the source attachment. The attachment repository, resolved
 * from the provider each time, stores the new record and then copies the source's content to it.
 * The service keeps no state apart from the provider.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using ValueObjects = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyPBSSOWAttachmentService : ICopyPBSSOWAttachmentService
    {
        private readonly IServiceProvider provider;

        public CopyPBSSOWAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        }

        public async Task<PBSSOWAttachment> CopyAsync(PBSSOWAttachment sourceAttachment, ValueObjects.EntityId targetPBS)
        {
            if (sourceAttachment == null)
            {
                throw new ArgumentNullException(nameof(sourceAttachment));
            }

            if (targetPBS == null)
            {
                throw new ArgumentNullException(nameof(targetPBS));
            }

            var attachmentRepository = provider.GetService<IPBSSOWAttachmentRepository>();
           
            var attachment = PBSSOWAttachment.Factory.CopyFrom(sourceAttachment, ValueObjects.EntityId.NextId(), targetPBS);
           
            // Creation comes first, so the content copy below is written against the newly stored
            // attachment.
            await attachmentRepository.CreateAsync(attachment);           
            await attachmentRepository.CopyContentAsync(sourceAttachment, attachment);

            return attachment;
        }
               
    }
}
