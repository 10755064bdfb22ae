/*
 * Applies a batch of statement-of-work updates to breakdown-structure elements one item at a time,
 * recording success or failure for each item. For each item it confirms the structure exists,
 * optionally replaces or appends byte content on the element's existing SOW record, and optionally
 * stores an attachment. The attachment is saved under a file name made unique by a parenthesised
 * counter. An exception inside an item is caught and recorded with the item id and message, and
 * the loop continues. Writes already done for that item are not undone.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// This service allows a user to create a SOW for multiple PBS elements over a series of calls.
    /// </summary>
    public sealed class CreateBatchPBSSOWService : ICreateBatchPBSSOWService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Creates a new instance of the <see cref="CreateBatchPBSSOWService"/> object.
        /// </summary>
        /// <param name="provider">The <see cref="IServiceProvider"/> interface that allows this instance to retrieve other dependencies.</param>
        public CreateBatchPBSSOWService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Updates the <see cref="PBSSOW"/> content and creates the attachments for each of the given items.
        /// </summary>
        /// <param name="sowItems">The items to process.</param>
        /// <returns>The successful and failed results of the batch.</returns>
        public async Task<ContentBatchDomainResult> CreateBatchAsync(CreateInnerBatchPBSSOWData[] sowItems)
        {
            if (sowItems == null)
            {
                throw new ArgumentNullException(nameof(sowItems));
            }

            // Dependencies are resolved from the provider on every call rather than held as
            // fields.
            var repository = this.provider.GetService<IPBSSOWRepository>();
            var attachmentRepository = this.provider.GetService<IPBSSOWAttachmentRepository>();
            var pbsRepository = this.provider.GetService<IProposalBreakdownStructureRepository>();
            var pbsCache = this.provider.GetService<IProposalBreakdownStructureCache>();

            var success = new List<DomainContentSuccessResult>();
            var failed = new List<DomainFailResult>();

            // Items run sequentially and independently, so the returned result can mix successes
            // and failures from the same batch.
            foreach (var sow in sowItems)
            {
                try
                {
                    // A missing structure throws here; the catch below turns that into a failure
                    // entry for this item.
                    var pbs = await pbsRepository.FindByAsync(sow.PBS, pbsCache);
                    if (pbs == null)
                    {
                        throw new PBSNotFoundException(sow.PBS);
                    }

                    PBSSOW sowRecord = null;
                    // With null Content the SOW is left untouched and sowRecord stays null in the
                    // success entry; the SOW record must already exist, since it is never created
                    // here.
                    if (sow.Content != null)
                    {
                        sowRecord = await repository.FindByPBSAsync(sow.PBS);
                        if (sowRecord == null)
                        {
                            throw new PBSSOWNotFoundException(sow.PBS);
                        }

                        if (sow.Option == CreateInnerBatchPBSSOWData.DuplicateOption.Replace)
                        {
                            await repository.UpdateAsync(new PBSSOWContent(sowRecord.Id, sow.Content));
                        }
                        else
                        {
                            // Append writes the existing content followed by the new bytes, e.g.
                            // existing [1,2] and new [3] give [1,2,3]; when LoadAsync returns
                            // null, the new bytes are written alone.
                            var newContent = sow.Content;
                            var existing = await repository.LoadAsync(sowRecord);
                            if (existing != null)
                            {
                                newContent = existing.Content.Concat(newContent).ToArray();
                            }

                            await repository.UpdateAsync(new PBSSOWContent(sowRecord.Id, newContent));
                        }
                    }

                    PBSSOWAttachment attachment = null;
                    if (sow.Attachment != null)
                    {
                        // The name is made unique before the record is created; the recorded size
                        // is null when the attachment has no content.
                        var name = await this.GetFileName(sow.PBS, sow.Attachment.FileName, attachmentRepository);
                        attachment = PBSSOWAttachment.Factory.Create(EntityId.NextId(), sow.PBS, name, (long?)sow.Attachment.Content?.Length);
                        await attachmentRepository.CreateAsync(attachment);
                        // The record and its content are written in two separate calls; if the
                        // second throws, the created record remains while the item is reported as
                        // failed.
                        await attachmentRepository.AddContentAsync(attachment.Id, sow.Attachment.Content);
                    }

                    success.Add(new DomainContentSuccessResult(sow.Id, sowRecord, attachment));
                    sowRecord = null;
                    attachment = null;
                }
                catch (Exception ex)
                {
                    // The failure is keyed by the item's own id and carries only the exception
                    // message.
                    failed.Add(new DomainFailResult(new EntityId(sow.Id), ex.Message));
                }
            };

            return new ContentBatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }

        /// <summary>
        /// Loops until NameExistsAsync reports the name free, and returns the input unchanged if it
        /// was never taken. For example, if report.pdf is taken it becomes report(1).pdf, and if
        /// that is taken too it becomes report(2).pdf; a name with no dot, such as notes, becomes
        /// notes(1).
        /// </summary>
        private async Task<string> GetFileName(
            EntityId proposalBreakdownStructure,
            string fileName,
            IPBSSOWAttachmentRepository repository)
        {
            string extension = string.Empty;
            int startIndex = 0;
            int endIndex = 0;

            while (await repository.NameExistsAsync(proposalBreakdownStructure, fileName))
            {
                int dotIndex = fileName.LastIndexOf('.');
                extension = dotIndex >= 0 ? fileName.Substring(dotIndex) : string.Empty;
                fileName = dotIndex >= 0 ? fileName.Substring(0, dotIndex) : fileName;
                startIndex = fileName.LastIndexOf('(');
                endIndex = fileName.LastIndexOf(')');
                // The counter is bumped only when the last ')' follows the last '(' and the text
                // between them parses as an int; for names like x(abc) or a), or with no
                // parentheses at all, (1) is appended instead, giving x(abc)(1).
                if (endIndex > startIndex && int.TryParse(fileName.Substring(startIndex + 1, endIndex - startIndex - 1), out int num))
                {
                    // rename
                    fileName = fileName.Remove(startIndex);
                    // Remove drops everything from the '(' onward, so the base report(1) becomes
                    // report, then report(2) with the extension put back.
                    fileName = $"{fileName}({++num}){extension}";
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
