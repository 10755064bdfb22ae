/*
 * Creates a BOE record for an imported breakdown element under a fresh id linked to the element's
 * own id. The record is created for every link type. Its content is written only when the link
 * type is PBS and the BOE text is non-empty. GetContent turns the text into bytes with
 * StreamWriter's default UTF-8 encoding.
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
    public sealed class ImportPBSBOEService : IImportPBSBOEService
    {
        private readonly IServiceProvider provider;

        public ImportPBSBOEService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        public async Task<PBSBOE> ImportAsync(PBSInfo pbsInfo, TaskCustomFieldTextLink textLinkType)
        {
            if (pbsInfo == null)
            {
                throw new ArgumentNullException(nameof(pbsInfo));
            }

            var boeRepository = provider.GetService<IPBSBOERepository>();
            // The condition below tests IsNullOrEmpty while GetContent tests IsNullOrWhiteSpace,
            // so a BOE of "  " still reaches UpdateAsync, with zero bytes.
            byte[] content = GetContent(pbsInfo.BOE);
            var pbsBOE = PBSBOE.Factory.Import(EntityId.NextId(), new EntityId(pbsInfo.Id));

            // The record is stored first; UpdateAsync then addresses it by pbsBOE.Id.
            await boeRepository.CreateAsync(pbsBOE);

            if (textLinkType == TaskCustomFieldTextLink.PBS
                && !string.IsNullOrEmpty(pbsInfo.BOE))
            {
                await boeRepository.UpdateAsync(new PBSBOEContent(pbsBOE.Id, content));
            }

            return pbsBOE;
        }

        /// <summary>
        /// Null or whitespace-only text gives an empty array; otherwise "abc" becomes 3 bytes and
        /// "é" becomes 2, with no byte-order mark.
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
