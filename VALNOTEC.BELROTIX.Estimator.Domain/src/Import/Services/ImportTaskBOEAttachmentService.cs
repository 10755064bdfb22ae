/*
 * Creates BOE attachment records for one task from imported attachment info and returns them. Each
 * record is stored first, and then its content is added under the record's id. This only happens
 * when the link type is Task; for any other type nothing is stored and an empty list is returned.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using TaskCustomFieldTextLink = VALNOTEC.BELROTIX.Estimator.Data.Proposal.TaskCustomFieldTextLink;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportTaskBOEAttachmentService : IImportTaskBOEAttachmentService
    {
        private readonly IServiceProvider provider;

        public ImportTaskBOEAttachmentService(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));

        public async Task<IEnumerable<TaskBOEAttachment>> ImportAsync(TaskAttachmentInfoCollection attachments, EntityId task, TaskCustomFieldTextLink textLinkType)
        {
            if (attachments is null)
                throw new ArgumentNullException(nameof(attachments));

            if (task == null)
                throw new ArgumentNullException(nameof(task));

            var repository = provider.GetService<ITaskBOEAttachmentRepository>();

            var resultList = new List<TaskBOEAttachment>();

            // For any other link type the loop is skipped and the returned list stays empty.
            if (textLinkType == TaskCustomFieldTextLink.Task)
            {
                foreach (var attachment in attachments)
                {
                    // The attachment keeps its imported Id rather than receiving a new one.
                    var boeAttachment = TaskBOEAttachment.Factory.Import(attachment.Id, task, attachment.FileName, attachment.Size);
                    await repository.CreateAsync(boeAttachment);
                    // This must follow CreateAsync, because the content is attached by the id of
                    // the record just created.
                    await repository.AddContentAsync(boeAttachment.Id, attachment.Content);
                    resultList.Add(boeAttachment);
                }
            }

            return resultList;
        }
    }
}
