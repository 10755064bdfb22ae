/*
 * Creates the SOW record for an imported task, with a newly generated Id linked to the task's Id,
 * and returns it. The record is created in every call; the SOW text is stored as bytes only when
 * the link type is Task and the text is not blank.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.IO;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportTaskSOWService : IImportTaskSOWService
    {
        private readonly IServiceProvider provider;

        public ImportTaskSOWService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        #region IImportTaskSOWService Members

        public async Task<TaskSOW> ImportAsync(TaskInfo task, TaskCustomFieldTextLink textLinkType)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));

            var sowRepository = provider.GetService<ITaskSOWRepository>();
            var content = GetContent(task.SOW);
            var sow = TaskSOW.Factory.Import(EntityId.NextId(), new EntityId(task.Id));
            await sowRepository.CreateAsync(sow);

            // Blank or whitespace-only SOW text skips the content update, so the SOW exists with
            // no stored content.
            if (textLinkType == TaskCustomFieldTextLink.Task && !string.IsNullOrWhiteSpace(task.SOW))
            {
                await sowRepository.UpdateAsync(new TaskSOWContent(sow.Id, content));
            }

            return sow;
        }

        #endregion

        #region Private Members

        private byte[] GetContent(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return new byte[0];
            }

            // StreamWriter's default encoding is UTF-8 without a byte order mark, so the result is
            // the UTF-8 form of the text; Flush pushes buffered characters into the stream before
            // ToArray copies it.
            var memoryStream = new MemoryStream();
            var writer = new StreamWriter(memoryStream);
            writer.Write(content);
            writer.Flush();

            memoryStream.Position = 0;
            return memoryStream.ToArray();
        }

        #endregion
    }
}
