/*
 * Returns curves as compressed byte arrays, either the full set or only those for one proposal.
 * Both actions open a workspace from the resolved connection info and query CurveService inside
 * it. The response is materialized before the workspace closes and is compressed afterwards. The
 * by-proposal action deserializes a request whose connection info and compressed proposal id are
 * decoded in sequence.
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
    public class CurveController : BaseController
    {
        [PP9ExceptionFilter]
        public async Task<byte[]> GetAsync(string request)
        {
            // The whole request string serves as the connection-info input.
            var connInfo = await GetConnectionInfoAsync(request);

            return await CompressionService.CompressAsync(GetCurveResponse(connInfo));
        }

        [PP9ExceptionFilter]
        [HttpGet, Route("api/CurveByProposal")]
        public async Task<byte[]> GetCurvesByProposalAsync(string request)
        {
            // These three steps run strictly in order, and each awaited step finishes before the
            // next starts.
            var curvesRequest = GetCurvesByProposalRequest(request);
            var connInfo = await GetConnectionInfoAsync(curvesRequest.ConnectionInfo);
            var proposalId = await GetProposalIdAsync(curvesRequest.ProposalId);
            return await CompressionService.CompressAsync(GetCurveByProposalResponse(proposalId, connInfo));
        }

        private CurveResponse GetCurveResponse(ConnectionInfoDTO connInfo)
        {
            using (var workspace = OpenWorkspace(connInfo))
            {
                var service = new CurveService(workspace);

                // ToArray forces the curve query to run before the using block disposes the
                // workspace the service depends on.
                return new CurveResponse
                {
                    Curves = service.GetCurves().ToArray()
                };
            }
        }

        private CurveResponse GetCurveByProposalResponse(Guid proposalId, ConnectionInfoDTO connInfo)
        {
            using (var workspace = OpenWorkspace(connInfo))
            {
                var service = new CurveService(workspace);

                return new CurveResponse
                {
                    Curves = service.GetCurvesByProposal(proposalId).ToArray()
                };
            }
        }

        /// <summary>
        /// Static, unlike its counterpart in the calendar controller, because it touches no
        /// instance state.
        /// </summary>
        private static CurveByProposalRequest GetCurvesByProposalRequest(string request)
        {
            return CompressionService.Deserialize<CurveByProposalRequest>(request);
        }

        private async Task<Guid> GetProposalIdAsync(byte[] proposalId)
        {
            return await CompressionService.DecompressAsync<Guid>(proposalId);
        }
    }
}
