/*
 * Creates the BOE record for an imported task. When the link type is Task and the task has
 * non-blank BOE text, it also stores that text as bytes. The record is always created with a fresh
 * id linked to task.Id, even when no content is stored.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.IO;
using System.Threading.Tasks;
using TaskCustomFieldTextLink = VALNOTEC.BELROTIX.Estimator.Data.Proposal.TaskCustomFieldTextLink;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportTaskBOEService : IImportTaskBOEService
    {
        private readonly IServiceProvider provider;

        public ImportTaskBOEService(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));

        public async Task<TaskBOE> ImportAsync(TaskInfo task, TaskCustomFieldTextLink textLinkType)
        {
            if (task is null)
                throw new ArgumentNullException(nameof(task));

            var boeRepository = provider.GetService<ITaskBOERepository>();

            // Computed before the link-type check, so blank text gives an empty array that is
            // never stored.
            byte[] content = GetContent(task.BOE);

            var boe = TaskBOE.Factory.Import(EntityId.NextId(), new EntityId(task.Id));

            await boeRepository.CreateAsync(boe);

            // Both conditions must hold. Whitespace-only BOE text, or a non-Task link type, leaves
            // the record without content.
            if ((textLinkType == TaskCustomFieldTextLink.Task) && (!string.IsNullOrWhiteSpace(task.BOE)))
                await boeRepository.UpdateAsync(new TaskBOEContent(boe.Id, content));

            return boe;
        }

        /// <summary>
        /// Encodes the text with StreamWriter's default encoding. Null, empty or whitespace input
        /// gives an empty array.
        /// </summary>
        private byte[] GetContent(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                return new byte[0];

            var stream = new MemoryStream();

            var writer = new StreamWriter(stream);

            writer.Write(content);
            // Without the flush the writer's buffered characters would not reach the stream, and
            // ToArray could return fewer bytes.
            writer.Flush();

            stream.Position = 0;

            return stream.ToArray();
        }
    }
}
