/*
 * Turns a task's imported attachment records into stored SOW attachment entities, but only when
 * the text link type is Task. For each attachment it builds an entity that keeps the incoming Id
 * and creates it through a repository resolved from the provider. It then stores the file bytes
 * under that same Id and returns the created entities.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportTaskSOWAttachmentService : IImportTaskSOWAttachmentService
    {
        private readonly IServiceProvider provider;

        public ImportTaskSOWAttachmentService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        #region IImportTaskSOWAttachmentService Members

        public async Task<IEnumerable<TaskSOWAttachment>> ImportAsync(TaskAttachmentInfoCollection attachments, EntityId task, TaskCustomFieldTextLink textLinkType)
        {
            if (attachments == null) throw new ArgumentNullException(nameof(attachments));
            if (task == null) throw new ArgumentNullException(nameof(task));

            var repository = provider.GetService<ITaskSOWAttachmentRepository>();
            // When textLinkType is anything other than Task this stays empty and is returned as
            // is, so callers get an empty sequence rather than null.
            var resultList = new List<TaskSOWAttachment>();

            // Criteria: Only import SOW attachments, if the text link type is set to SOW.
            if (textLinkType == TaskCustomFieldTextLink.Task)
            {
                foreach (var attachment in attachments)
                {
                    var boeAttachment = TaskSOWAttachment.Factory.Import(attachment.Id, task, attachment.FileName, attachment.Size);
                    // Creation is awaited before the content is added under the same Id, and
                    // attachments are handled one at a time in collection order.
                    await repository.CreateAsync(boeAttachment);
                    await repository.AddContentAsync(boeAttachment.Id, attachment.Content);
                    resultList.Add(boeAttachment);
                }
            }

            return resultList;
        }

        #endregion
    }
}
