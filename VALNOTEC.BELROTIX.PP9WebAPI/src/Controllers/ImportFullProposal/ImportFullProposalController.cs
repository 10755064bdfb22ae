/*
 * Serves two proposal requests, each taking a serialized request string and returning a compressed
 * byte array. GetAsync decodes the connection info and the import options, then loads a full
 * proposal through ImportFullProposalService. GetProposalInfoAsync, mapped to GET
 * api/ProposalInfo, decodes the connection info and a proposal id and returns only the proposal's
 * info. Each call opens its own workspace and disposes it before the result is compressed.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Services.ImportFullProposal;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers.ImportFullProposal
{
    public class ImportFullProposalController : BaseController
    {
        [PP9ExceptionFilter]
        public async Task<byte[]> GetAsync(string request)
        {
            var requestData = GetImportFullProposalRequest(request);
            var connInfo = await GetConnectionInfoAsync(requestData.ConnectionInfo);
            var options = await GetImportFullProposalOptionsAsync(requestData.ImportInfo);
            // Whatever server value arrived inside the decompressed options is replaced by the
            // connection name taken from the decoded connection info. The options are therefore
            // always tied to the connection that this request opens.
            options.Server = connInfo.ConnectionName;
            var response = await CompressionService.CompressAsync(GetImportFullProposalResponse(connInfo, options));

            return response;
        }

        /// <summary>
        /// The explicit route and HttpGet attribute map this second action to api/ProposalInfo. The
        /// other action in this controller carries no route attribute.
        /// </summary>
        [PP9ExceptionFilter]
        [HttpGet, Route("api/ProposalInfo")]
        public async Task<byte[]> GetProposalInfoAsync(string request)
        {
            var infoRequest = GetProposalInfoRequest(request);
            var connInfo = await GetConnectionInfoAsync(infoRequest.ConnectionInfo);
            var proposalId = await GetProposalIdAsync(infoRequest.ProposalId);
            var response = await CompressionService.CompressAsync(GetProposalInfoResponse(connInfo, proposalId));

            return response;
        }

        private ImportFullProposalResponse GetImportFullProposalResponse(ConnectionInfoDTO connInfo,
            ImportFullProposalInfo options)
        {
            using (Workspace workspace = OpenWorkspace(connInfo))
            {
                var service = new ImportFullProposalService(workspace);
                // GetProposal runs inside the using block, so the proposal is built while the
                // workspace is still open.
                var response = new ImportFullProposalResponse
                {
                    Proposal = service.GetProposal(options)
                };

                return response;
            }
        }

        private ProposalInfoResponse GetProposalInfoResponse(ConnectionInfoDTO connInfo, Guid proposalId)
        {
            using (Workspace workspace = OpenWorkspace(connInfo))
            {
                var service = new ImportFullProposalService(workspace);
                // GetProposalInfo only needs the proposal id, not the import options. It uses a
                // fresh workspace of its own.
                var response = new ProposalInfoResponse
                {
                    Info = service.GetProposalInfo(proposalId)
                };

                return response;
            }
        }

        /// <summary>
        /// The import options arrive as compressed bytes and are decompressed straight into an
        /// ImportFullProposalInfo.
        /// </summary>
        private async Task<ImportFullProposalInfo> GetImportFullProposalOptionsAsync(byte[] options) =>
            await CompressionService.DecompressAsync<ImportFullProposalInfo>(options);

        private static ImportFullProposalRequest GetImportFullProposalRequest(string request) =>
            CompressionService.Deserialize<ImportFullProposalRequest>(request);

        private static ProposalInfoRequest GetProposalInfoRequest(string request) =>
            CompressionService.Deserialize<ProposalInfoRequest>(request);

        private async Task<Guid> GetProposalIdAsync(byte[] proposalId) =>
            await CompressionService.DecompressAsync<Guid>(proposalId);
    }
}
