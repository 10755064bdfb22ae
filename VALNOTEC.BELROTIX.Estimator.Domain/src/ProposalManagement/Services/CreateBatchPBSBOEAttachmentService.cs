/*
 * Adds a batch of BOE attachments to a single PBS and reports the outcome of each one. Every input
 * item is given a file name that is free within that PBS by GetFileName. A BOE attachment entity
 * is then built from it with the caller's id and the content length, stored, and its bytes are
 * added. Each item gets its own try block, so one bad item is recorded as failed and the loop goes
 * on to the rest. The call returns the created entities together with the failures.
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
    /// Input for one attachment. The id is chosen by the caller and becomes the entity id. The file
    /// name is required, while content may be null.
    /// </summary>
    public sealed class CreateInnerBatchPBSBOEAttachmentData
    {
        public CreateInnerBatchPBSBOEAttachmentData(ValueObjects.EntityId id, string fileName, byte[] content = null)
        {                         
            Id = id;
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Content = content;
        }

        public ValueObjects.EntityId Id { get; private set; }
        
        public string FileName { get; private set; }

        public byte[] Content { get; private set; }
    }

    public sealed class CreateBatchPBSBOEAttachmentService : ICreateBatchPBSBOEAttachmentService
    {
        private readonly IServiceProvider provider;

        public CreateBatchPBSBOEAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        }

        /// <summary>
        /// Both arguments must be non-null. An empty array gives a result whose Success and Failed
        /// lists are both empty.
        /// </summary>
        public async Task<BatchDomainResult> CreateBatchAsync(ValueObjects.EntityId pbsId, CreateInnerBatchPBSBOEAttachmentData[] attachments)
        {

            if (pbsId == null)
            {
                throw new ArgumentNullException(nameof(pbsId));
            }

            if (attachments == null)
            {
                throw new ArgumentNullException(nameof(attachments));
            }

            var pbsBOEAttachmentRepository = provider.GetService<IPBSBOEAttachmentRepository>();
            List<DomainSuccessResult> success = new List<DomainSuccessResult>();
            List<DomainFailResult> failed = new List<DomainFailResult>();

            foreach (var item in attachments)
            {
                try
                {
                    var attachmentName = await GetFileName(pbsId, item.FileName, pbsBOEAttachmentRepository);                  

                    // The size is the content length, or null when no content was given.
                    var entity = PBSBOEAttachment.Factory.Create(item.Id, pbsId, attachmentName, item.Content?.Length);
                    await pbsBOEAttachmentRepository.CreateAsync(entity);
                    await pbsBOEAttachmentRepository.AddContentAsync(entity.Id, item.Content);

                    success.Add(new DomainSuccessResult(entity, null));
                }
                catch (Exception ex)
                {
                    // The failure is keyed by the item's own id and keeps only the exception
                    // message.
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
        /// Appends or raises a bracketed counter before the extension until the repository reports
        /// the name unused for this PBS. For example, if "plan.pdf" is taken, it splits off ".pdf".
        /// It finds no "(", so it appends "(1)" to give "plan(1).pdf". If that is also taken, it
        /// finds "(1)", parses 1, and returns "plan(2).pdf".
        /// </summary>
        private async Task<string> GetFileName( ValueObjects.EntityId proposalBreakdownStructure, string fileName, IPBSBOEAttachmentRepository repository)
        {
            var extension = string.Empty;
            var startIndex = 0;
            var endIndex = 0;

            while ( await repository.NameExistsAsync(proposalBreakdownStructure, fileName))
            {
                var dotIndex = fileName.LastIndexOf('.');
                // The extension is split off again on each pass, because the name built in the
                // previous pass put it back on the end.
                extension = dotIndex >= 0 ? fileName.Substring(dotIndex) : string.Empty;
                fileName = dotIndex >= 0 ? fileName.Substring(0, dotIndex) : fileName;
                startIndex = fileName.LastIndexOf('(');
                endIndex = fileName.LastIndexOf(')');

                // Only a whole number between the last parentheses counts as a counter. Text such
                // as "a(b)" falls through to the else branch, which gives "a(b)(1)".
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
