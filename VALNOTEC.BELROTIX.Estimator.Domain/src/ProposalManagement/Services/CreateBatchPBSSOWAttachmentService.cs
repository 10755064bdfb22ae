/*
 * Creates several SOW attachments for one PBS and returns a per-item result. For each item,
 * GetFileName picks a name not yet used in that PBS. The factory then creates an entity with the
 * caller's id, the PBS and the content length, which the repository stores before the content is
 * added. Any exception on an item is recorded under Failed with that item's id, and processing
 * continues with the next item. The result lists the created entities under Success and the
 * failures under Failed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using ValueObjects = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Holds one requested attachment: the caller-assigned id that the entity will keep, a file
    /// name that is required, and optional bytes.
    /// </summary>
    public sealed class CreateInnerBatchPBSSOWAttachmentData
    {
        public CreateInnerBatchPBSSOWAttachmentData(ValueObjects.EntityId id, string fileName, byte[] content = null)
        {                         
            Id = id;
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Content = content;
        }

        public ValueObjects.EntityId Id { get; private set; }
        
        public string FileName { get; private set; }

        public byte[] Content { get; private set; }
    }

    public sealed class CreateBatchPBSSOWAttachmentService : ICreateBatchPBSSOWAttachmentService
    {
        private readonly IServiceProvider provider;

        public CreateBatchPBSSOWAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        }

        /// <summary>
        /// Throws when pbsId or attachments is null. An empty array returns empty Success and
        /// Failed lists.
        /// </summary>
        public async Task<BatchDomainResult> CreateBatchAsync(ValueObjects.EntityId pbsId, CreateInnerBatchPBSSOWAttachmentData[] attachments)
        {

            if (pbsId == null)
            {
                throw new ArgumentNullException(nameof(pbsId));
            }

            if (attachments == null)
            {
                throw new ArgumentNullException(nameof(attachments));
            }

            var pbsSOWAttachmentRepository = provider.GetService<IPBSSOWAttachmentRepository>();
            List<DomainSuccessResult> success = new List<DomainSuccessResult>();
            List<DomainFailResult> failed = new List<DomainFailResult>();

            foreach (var item in attachments)
            {
                try
                {
                    var attachmentName = await GetFileName(pbsId, item.FileName, pbsSOWAttachmentRepository);                  

                    // When Content is null the entity gets a null size instead of zero.
                    var entity = PBSSOWAttachment.Factory.Create(item.Id, pbsId, attachmentName, item.Content?.Length);
                    await pbsSOWAttachmentRepository.CreateAsync(entity);
                    await pbsSOWAttachmentRepository.AddContentAsync(entity.Id, item.Content);

                    success.Add(new DomainSuccessResult(entity, null));
                }
                catch (Exception ex)
                {
                    // Only the exception message is kept, together with the id of the item that
                    // failed.
                    failed.Add(new DomainFailResult(new ValueObjects.EntityId(item.Id), ex.Message));
                }
            }

            return new BatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }

        /// <summary>
        /// Returns the given name unchanged when it is free. Otherwise it keeps renaming until the
        /// repository no longer finds the name in the PBS. For example, with "spec.docx" and
        /// "spec(1).docx" both taken, the first pass gives "spec(1).docx" and the second parses 1
        /// and gives "spec(2).docx".
        /// </summary>
        private async Task<string> GetFileName( ValueObjects.EntityId proposalBreakdownStructure, string fileName, IPBSSOWAttachmentRepository repository)
        {
            var extension = string.Empty;
            var startIndex = 0;
            var endIndex = 0;

            while ( await repository.NameExistsAsync(proposalBreakdownStructure, fileName))
            {
                var dotIndex = fileName.LastIndexOf('.');
                extension = dotIndex >= 0 ? fileName.Substring(dotIndex) : string.Empty;
                // A name with no dot has an empty extension, so the counter goes at the very end,
                // as in "readme" becoming "readme(1)".
                fileName = dotIndex >= 0 ? fileName.Substring(0, dotIndex) : fileName;
                startIndex = fileName.LastIndexOf('(');
                endIndex = fileName.LastIndexOf(')');

                // The counter is only raised when the text in the last parentheses parses as an
                // int. Otherwise a new "(1)" is appended after the existing text.
                if( endIndex > startIndex && int.TryParse(fileName.Substring(startIndex + 1, endIndex - startIndex - 1), out int step))
                {
                    fileName = fileName.Remove(startIndex);
                    fileName = fileName + "(" + (++step).ToString() + ")" + extension;
                }
                else
                {
                    fileName = fileName + "(1)" + extension;
                }

            }

            return fileName;
        }
    }
}
