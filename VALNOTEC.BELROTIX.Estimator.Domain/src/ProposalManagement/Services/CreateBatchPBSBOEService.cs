/*
 * Applies a batch of BOE updates, where each item names a PBS. Each item may replace or append the
 * content of the PBS's existing BOE, and it may add one attachment with a name that is unique
 * within that PBS. First the PBS is looked up through the PBS repository and cache; a missing PBS
 * throws and fails the item. Items are handled one at a time inside their own try block. A success
 * records the caller's id together with the BOE touched, when content was given, and the
 * attachment created, when one was given. Each failure carries the item id and the exception
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using ValueObjects = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateInnerBatchPBSBOEData
    {
        /// <summary>
        /// Replace overwrites the stored BOE content. Every other value takes the append path.
        /// </summary>
        public enum DuplicateOption { Replace, Append }

        /// <summary>
        /// An optional attachment to add alongside the BOE content.
        /// </summary>
        public sealed class PBSAttachment
        {
            public PBSAttachment(string fileName, byte[] content = null)
            {
                FileName = fileName;
                Content = content;
            }

            public string FileName { get; private set; }
            public byte[] Content { get; private set; }
        }

        /// <summary>
        /// Id is only used to key this item's entry in the results. PBS selects the target. Content
        /// left null leaves the BOE content untouched.
        /// </summary>
        public CreateInnerBatchPBSBOEData(ValueObjects.EntityId id, ValueObjects.EntityId pbs, PBSAttachment attachment, DuplicateOption option, byte[] content = null)
        {
            Id = id;
            PBS = pbs;
            Attachment = attachment;
            Option = option;
            Content = content;
        }
        public ValueObjects.EntityId Id { get; }
        public ValueObjects.EntityId PBS { get; private set; }
       
        public PBSAttachment Attachment { get; private set; }
           

        public DuplicateOption Option { get; private set; }
       
        public byte[] Content { get; set; }
    }

    public sealed class CreateBatchPBSBOEService : ICreateBatchPBSBOEService
    {
        private readonly IServiceProvider provider;

        public CreateBatchPBSBOEService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        }

        /// <summary>
        /// The array must be non-null. An item that has neither content nor an attachment only has
        /// its PBS checked, and it succeeds with both entities null.
        /// </summary>
        public async Task<ContentBatchDomainResult> CreateBatchAsync(CreateInnerBatchPBSBOEData[] boeItems)
        {
            if (boeItems == null)
            {
                throw new ArgumentNullException(nameof(boeItems));
            }

            var repository = provider.GetService<IPBSBOERepository>();
            var attachmentRepository = provider.GetService<IPBSBOEAttachmentRepository>();
            var pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
            var pbsCache = provider.GetService<IProposalBreakdownStructureCache>();

            List<DomainContentSuccessResult> success = new List<DomainContentSuccessResult>();
            List<DomainFailResult> failed = new List<DomainFailResult>();

            foreach (var boe in boeItems)
            {
                try
                {
                    if(await pbsRepository.FindByAsync(boe.PBS, pbsCache) == null)
                    {
                        throw new PBSNotFoundException(boe.PBS);
                    }

                    PBSBOE boeEntity = null;
                    // The BOE is only required when there is content to write. In that case the
                    // PBS must already have a BOE, or the item fails.
                    if (boe.Content != null)
                    {
                        boeEntity = await repository.FindByPBSAsync(boe.PBS);
                        if (boeEntity == null)
                        {
                            throw new PBSBOENotFoundException(boe.PBS);
                        }

                        if (boe.Option == CreateInnerBatchPBSBOEData.DuplicateOption.Replace)
                        {
                            await repository.UpdateAsync(new PBSBOEContent(boeEntity.Id, boe.Content));
                        }
                        else
                        {
                            // For append, the new bytes go after the stored ones. For example,
                            // stored {1,2} and new {3} give {1,2,3}. If LoadAsync returns null,
                            // the new bytes alone are written.
                            byte[] newContent = boe.Content;
                            var originalContent = await repository.LoadAsync(boeEntity);
                            if (originalContent != null)
                            {
                                newContent = originalContent.Content.Concat(newContent).ToArray();
                            }

                            await repository.UpdateAsync(new PBSBOEContent(boeEntity.Id, newContent));
                        }
                    }

                    PBSBOEAttachment attachmentEntity = null;
                    if (boe.Attachment != null)
                    {                                      
                        var attachmentName = await GetFileName(boe.PBS, boe.Attachment.FileName, attachmentRepository);
                        // Unlike the attachment batch service, the attachment id here comes from
                        // EntityId.NextId and not from the caller.
                        attachmentEntity = PBSBOEAttachment.Factory.Create(ValueObjects.EntityId.NextId(), boe.PBS, attachmentName, boe.Attachment.Content?.Length);
                        await attachmentRepository.CreateAsync(attachmentEntity);
                        await attachmentRepository.AddContentAsync(attachmentEntity.Id, boe.Attachment.Content);
                    }
               
                    // The caller's item id is reported, not the BOE or attachment id, so the
                    // results can be matched back to the input.
                    success.Add(new DomainContentSuccessResult(boe.Id, boeEntity, attachmentEntity));
                    boeEntity = null;
                    attachmentEntity = null;
                }
                catch(Exception ex)
                {
                    failed.Add(new DomainFailResult(new ValueObjects.EntityId(boe.Id), ex.Message));
                }
            }

            return new ContentBatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }

        /// <summary>
        /// Repeats until the name is unused in the PBS. Each pass strips the extension, then raises
        /// a trailing numeric "(n)" or appends "(1)". So a taken "cost.xlsx" becomes
        /// "cost(1).xlsx", and if that is taken too, "cost(2).xlsx".
        /// </summary>
        private async Task<string> GetFileName(ValueObjects.EntityId proposalBreakdownStructure, string fileName, IPBSBOEAttachmentRepository repository)
        {
            var extension = string.Empty;
            var startIndex = 0;
            var endIndex = 0;

            while (await repository.NameExistsAsync(proposalBreakdownStructure, fileName))
            {
                var dotIndex = fileName.LastIndexOf('.');
                extension = dotIndex >= 0 ? fileName.Substring(dotIndex) : string.Empty;
                fileName = dotIndex >= 0 ? fileName.Substring(0, dotIndex) : fileName;
                startIndex = fileName.LastIndexOf('(');
                endIndex = fileName.LastIndexOf(')');

                if (endIndex > startIndex && int.TryParse(fileName.Substring(startIndex + 1, endIndex - startIndex - 1), out int step))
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
