/*
 * Returns the WBS elements of a proposal for a given WBS id as a compressed byte array. GetAsync
 * deserializes the request string, then decompresses the connection info, the proposal id and the
 * WBS id one after another. GetImportWBSElementResponse opens a workspace for that connection and
 * queries it through WBSElementService. The workspace is disposed before the result is compressed,
 * so the elements are copied into an array first.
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
    public class ImportWBSElementController : BaseController
    {
        [PP9ExceptionFilter]
        public async Task<byte[]> GetAsync(string request)
        {
            var requestData = GetImportWBSElementRequest(request);
            var connInfo = await GetConnectionInfoAsync(requestData.ConnectionInfo);
            var proposalId = await GetProposalIdAsync(requestData.ProposalId);
            // The WBS id travels as its own byte array, separate from the proposal id, and is
            // decoded the same way into a Guid.
            var wbsId = await GetWBSIdAsync(requestData.WBSId);
            var response = await CompressionService.CompressAsync(GetImportWBSElementResponse(connInfo, proposalId, wbsId));

            return response;
        }

        private WBSElementResponse GetImportWBSElementResponse(ConnectionInfoDTO connInfo, Guid proposalId, Guid wbsId)
        {
            using (Workspace workspace = OpenWorkspace(connInfo))
            {
                var service = new WBSElementService(workspace);
                // ToArray fills the response before the using block disposes the workspace;
                // proposalId and wbsId are passed in that order.
                var response = new WBSElementResponse
                {
                    WBSElements = service.GetWBSElements(proposalId, wbsId).ToArray()
                };

                return response;
            }
        }

        private async Task<Guid> GetWBSIdAsync(byte[] wbsId) =>
            await CompressionService.DecompressAsync<Guid>(wbsId);

        private async Task<Guid> GetProposalIdAsync(byte[] proposalId) =>
            await CompressionService.DecompressAsync<Guid>(proposalId);

        private static WBSElementRequest GetImportWBSElementRequest(string request) =>
            CompressionService.Deserialize<WBSElementRequest>(request);
    }
}
