/*
 * Returns a travel rate table together with its elements as one compressed response. The table is
 * selected either by a name decoded from the request or by a proposal id. Each path resolves
 * connection info, opens a single workspace, and queries two services against it: one for the
 * table and one for its elements. Both results go into a TravelRateTableElementResponse that is
 * compressed afterwards. The static import of CompressionService lets the request helpers call
 * Deserialize unqualified.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
    using System;
    using System.Web.Http;
    using System.Threading.Tasks;
    using System.Linq;
    using Contracts;
    using DTOs;
    using Services;
    using ProPricer.Model;
    using static VALNOTEC.BELROTIX.PP9WebAPI.Services.CompressionService;

    public class TravelRateTableElementController : BaseController
    {
        [PP9ExceptionFilter]
        public async Task<byte[]> GetAsync(string request)
        {
            // The outer string is deserialized first, because connection info and table name are
            // both fields of the resulting object.
            var elementRequest = GetTravelRateTableElementRequest(request);

            var connInfo = await GetConnectionInfoAsync(elementRequest.ConnectionInfo);
            // The table name arrives compressed and is decompressed into a string.
            var tableName = await GetTableNameAsync(elementRequest.TravelRateTable);
            return await CompressionService.CompressAsync(GetTravelRateTableElementResponse(connInfo, tableName));
        }

        [PP9ExceptionFilter]
        [HttpGet, Route("api/TravelRateTableElementByProposal")]
        public async Task<byte[]> GetTravelRateTableByProposal(string request)
        {
            // This request type carries a proposal id instead of a table name.
            var elementRequest = GetTravelRateTableElementByProposalRequest(request);

            var connInfo = await GetConnectionInfoAsync(elementRequest.ConnectionInfo);
            var proposalId = await GetProposalIdAsync(elementRequest.ProposalId);
            // Arguments are passed as connection info then proposal id, the reverse of the
            // by-proposal helpers in the other controllers.
            return await CompressionService.CompressAsync(GetTravelRateTableElementByProposalResponse(connInfo, proposalId));
        }

        private TravelRateTableElementResponse GetTravelRateTableElementResponse(ConnectionInfoDTO connInfo, string tableName)
        {
            using (var workspace = OpenWorkspace(connInfo))
            {
                // Both services share this one workspace, so the table and its elements are read
                // through the same open connection.
                var rateTableService = new TravelRateTableService(workspace);
                var rateTable = rateTableService.GetTravelRateTable(tableName);

                var rateTableElementService = new TravelRateTableElementService(workspace);
                // Elements are looked up by the same table name as the table itself; ToArray runs
                // the query before the workspace is disposed.
                var rateTableElements = rateTableElementService.GetTravelRateTableElements(tableName).ToArray();

                // The table object is stored as returned, with no null check before it goes into
                // the response.
                return new TravelRateTableElementResponse
                {
                    TravelRateTable = rateTable,
                    Elements = rateTableElements
                };
            }
        }

        private TravelRateTableElementResponse GetTravelRateTableElementByProposalResponse(ConnectionInfoDTO connInfo, Guid proposalId)
        {
            using (var workspace = OpenWorkspace(connInfo))
            {
                var rateTableService = new TravelRateTableService(workspace);
                // Here the table and its elements are each looked up by proposal id rather than by
                // name.
                var rateTable = rateTableService.GetTravelRateTableByProposal(proposalId);

                var rateTableElementService = new TravelRateTableElementService(workspace);
                var rateTableElements = rateTableElementService.GetTravelRateTableElementsByProposal(proposalId).ToArray();

                return new TravelRateTableElementResponse
                {
                    TravelRateTable = rateTable,
                    Elements = rateTableElements
                };
            }
        }

        private async Task<string> GetTableNameAsync(byte[] travelRateTable)
        {
            return await CompressionService.DecompressAsync<string>(travelRateTable);
        }

        private async Task<Guid> GetProposalIdAsync(byte[] proposalId)
        {
            return await CompressionService.DecompressAsync<Guid>(proposalId);
        }

        private static TravelRateTableElementRequest GetTravelRateTableElementRequest(string rawRequest)
        {
            // Deserialize resolves to CompressionService through the static import.
            return Deserialize<TravelRateTableElementRequest>(rawRequest);
        }

        private static TravelRateTableElementByProposalRequest GetTravelRateTableElementByProposalRequest(string rawRequest)
        {
            return Deserialize<TravelRateTableElementByProposalRequest>(rawRequest);
        }
    }
}
