/*
 * Creates a SOW record for an imported breakdown element, under a new id from EntityId.NextId that
 * is linked to the element's id. The record is stored whatever the link type. Its content follows
 * only for the PBS link type when the SOW text is non-empty. GetContent encodes that text to bytes
 * with StreamWriter's default UTF-8.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.IO;
using System.Threading.Tasks;
using PB = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.ProposalBreakdownStructure;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportPBSSOWService : IImportPBSSOWService
    {
        private readonly IServiceProvider provider;

        public ImportPBSSOWService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        public async Task<PBSSOW> ImportAsync(PBSInfo pbsInfo, TaskCustomFieldTextLink textLinkType)
        {
            if (pbsInfo == null)
            {
                throw new ArgumentNullException(nameof(pbsInfo));
            }

            var sowRepository = provider.GetService<IPBSSOWRepository>();
            // GetContent tests IsNullOrWhiteSpace but the condition below tests IsNullOrEmpty, so
            // a SOW of only spaces still calls UpdateAsync with an empty array.
            byte[] content = GetContent(pbsInfo.SOW);
            var pbsSOW = PBSSOW.Factory.Import(EntityId.NextId(), new EntityId(pbsInfo.Id));

            // Creating first gives UpdateAsync an existing record to address by pbsSOW.Id.
            await sowRepository.CreateAsync(pbsSOW);

            if (textLinkType == TaskCustomFieldTextLink.PBS
                && !string.IsNullOrEmpty(pbsInfo.SOW))
            {
                await sowRepository.UpdateAsync(new PBSSOWContent(pbsSOW.Id, content));
            }

            return pbsSOW;
        }

        /// <summary>
        /// Null or whitespace-only text yields zero bytes; "abc" yields 3 bytes and "é" yields 2,
        /// with no byte-order mark.
        /// </summary>
        private byte[] GetContent(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return new byte[0];
            }

            var ms = new MemoryStream();
            var writer = new StreamWriter(ms);
            writer.Write(content);
            writer.Flush();
            ms.Position = 0;

            return ms.ToArray();
        }
    }
}
