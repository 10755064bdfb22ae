/*
 * Serves travel expenses as compressed byte arrays, either all of them for a connection or only
 * those for one proposal. Both paths resolve connection info, open a workspace, and query
 * TravelExpenseService inside it. The results are copied to an array before the workspace is
 * disposed and the response compressed. The by-proposal path deserializes a request object whose
 * ConnectionInfo and ProposalId are each decoded separately.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Contracts;
    using DTOs;
    using Services;
    using ProPricer.Model;

    public class TravelExpenseController : BaseController
    {
        [PP9ExceptionFilter]
        public async Task<byte[]> GetAsync(string request)
        {
            var connInfo = await GetConnectionInfoAsync(request);

            return await CompressionService.CompressAsync(GetTravelExpenseResponse(connInfo));
        }

        [PP9ExceptionFilter]
        [HttpGet, Route("api/TravelExpenseByProposal")]
        public async Task<byte[]> GetTravelExpenseByProposal(string request)
        {
            var expenseRequest = GetTravelExpenseByProposalRequest(request);
            var connInfo = await GetConnectionInfoAsync(expenseRequest.ConnectionInfo);
            // Decoding the proposal id waits until connection info has resolved.
            var proposalId = await GetProposalIdAsync(expenseRequest.ProposalId);
            // The response builder runs synchronously before CompressAsync receives its result.
            return await CompressionService.CompressAsync(GetTravelExpenseByProposalResponse(proposalId, connInfo));
        }

        private TravelExpenseResponse GetTravelExpenseResponse(ConnectionInfoDTO connInfo)
        {
            using (var workspace = OpenWorkspace(connInfo))
            {
                var service = new TravelExpenseService(workspace);

                return new TravelExpenseResponse
                {
                    TravelExpenses = service.GetTravelExpenses().ToArray()
                };
            }
        }

        private TravelExpenseResponse GetTravelExpenseByProposalResponse(Guid proposalId, ConnectionInfoDTO connInfo)
        {
            using (var workspace = OpenWorkspace(connInfo))
            {
                var service = new TravelExpenseService(workspace);

                // ToArray materializes the expenses before the using block closes the workspace.
                return new TravelExpenseResponse
                {
                    TravelExpenses = service.GetTravelExpensesByProposal(proposalId).ToArray()
                };
            }
        }

        private static TravelExpenseByProposalRequest GetTravelExpenseByProposalRequest(string request)
        {
            return CompressionService.Deserialize<TravelExpenseByProposalRequest>(request);
        }

        private async Task<Guid> GetProposalIdAsync(byte[] proposalId)
        {
            return await CompressionService.DecompressAsync<Guid>(proposalId);
        }
    }
}
