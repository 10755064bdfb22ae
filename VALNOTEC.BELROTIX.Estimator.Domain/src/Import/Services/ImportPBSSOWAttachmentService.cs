/*
 * Turns a collection of incoming attachment descriptions into SOW attachment records owned by one
 * breakdown element, but only when the link type is PBS. Each attachment is built through the
 * factory and stored, and then its content is stored under the new record's Id. The built records
 * are returned in collection order. The repository is fetched from the provider on every call.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportPBSSOWAttachmentService : IImportPBSSOWAttachmentService
    {
        private readonly IServiceProvider provider;

        public ImportPBSSOWAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        public async Task<IEnumerable<PBSSOWAttachment>> ImportAsync(PBSAttachmentInfoCollection attachments, EntityId pbs, TaskCustomFieldTextLink textLinkType)
        {
            if (attachments == null)
            {
                throw new ArgumentNullException(nameof(attachments));
            }

            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            var repository = provider.GetService<IPBSSOWAttachmentRepository>();
            var resultList = new List<PBSSOWAttachment>();

            // With any other link type the loop is skipped: nothing is stored and the list comes
            // back empty.
            if (textLinkType == TaskCustomFieldTextLink.PBS)
            {
                foreach (PBSAttachmentInfo attachment in attachments)
                {
                    PBSSOWAttachment sowAttachment = PBSSOWAttachment.Factory.Import(attachment.Id, pbs, attachment.FileName, attachment.Size);
                    // Each create and content call is awaited before the next attachment, so a
                    // throw leaves earlier ones stored and returns no list.
                    await repository.CreateAsync(sowAttachment);
                    await repository.AddContentAsync(sowAttachment.Id, attachment.Content);
                    resultList.Add(sowAttachment);
                }
            }

            return resultList;
        }
    }
}
