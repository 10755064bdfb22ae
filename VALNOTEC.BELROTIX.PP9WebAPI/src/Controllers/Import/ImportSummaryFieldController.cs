/*
 * Returns the summary fields of one proposal as a compressed byte array. GetAsync deserializes the
 * request string, decompresses its connection info and proposal id in turn, and hands both to
 * GetImportSummaryFieldResponse. That method opens a workspace for the connection, queries it
 * through SummaryFieldService, and disposes it before the reply is compressed. The workspace
 * exists only inside that method.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Import;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Services;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers.Import
{
    public class ImportSummaryFieldController : BaseController
    {
        [PP9ExceptionFilter]
        public async Task<byte[]> GetAsync(string request)
        {
            var requestData = GetImportSummaryFieldRequest(request);
            var connInfo = await GetConnectionInfoAsync(requestData.ConnectionInfo);
            var proposalId = await GetProposalIdAsync(requestData.ProposalId);
            var response = await CompressionService.CompressAsync(GetImportSummaryFieldResponse(connInfo, proposalId));

            return response;
        }

        private SummaryFieldResponse GetImportSummaryFieldResponse(ConnectionInfoDTO connInfo, Guid proposalId)
        {
            using (Workspace workspace = OpenWorkspace(connInfo))
            {
                var service = new SummaryFieldService(workspace);
                // ToArray reads the fields while the workspace is still open, so the response
                // holds no query that depends on the workspace after the using block disposes it.
                var response = new SummaryFieldResponse
                {
                    SummaryFields = service.GetSummaryFields(proposalId).ToArray()
                };

                return response;
            }
        }

        private async Task<Guid> GetProposalIdAsync(byte[] proposalId) =>
            await CompressionService.DecompressAsync<Guid>(proposalId);

        private static SummaryFieldRequest GetImportSummaryFieldRequest(string request) =>
            CompressionService.Deserialize<SummaryFieldRequest>(request);
    }
}
