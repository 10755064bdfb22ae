using VALNOTEC.BELROTIX.PP9WebAPI.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
  /// <summary>
  /// Travel rate table web API controller.
  /// </summary>
  /// <seealso cref="VALNOTEC.BELROTIX.PP9WebAPI.Controllers.BaseController" />
  public class TravelRateTableController : BaseController
  {
    #region Methods
    /// <summary>
    /// Gets the travel rate table.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>A task returning the travel rate table.</returns>
    [PP9ExceptionFilter]
    public async Task<byte[]> GetAsync(string request)
    {
      // DTO to hold the request data.
      ConnectionInfoDTO connInfo = await GetConnectionInfoAsync(request);

      // The response is fully built, and the workspace disposed, before compression starts,
      // because the helper returns a finished object.
      return await CompressionService.CompressAsync(GetTravelRateTableResponse(connInfo));
    }

    /// <summary>
    /// Gets the travel rate table by proposal.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>A task returning the travel rate table for the specified proposal.</returns>
    [PP9ExceptionFilter]
    [HttpGet]
    [Route("api/TravelRateTableByProposal")]
    public async Task<byte[]> GetTravelRateTableByProposalAsync(string request)
    {
      // Convert the contents of the query string (GET) into a TravelRateTableByProposalRequest object.
      TravelRateTableByProposalRequest tableRequest = GetTravelRateTableByProposalRequest(request);

      // Get the custom DTO object that holds the decompressed settings required to connect to the server.
      ConnectionInfoDTO connInfo = await GetConnectionInfoAsync(tableRequest.ConnectionInfo);

      // Decompress the proposal ID.
      Guid proposalId = await GetProposalIdAsync(tableRequest.ProposalId);

      // Convert the TravelRateTableDTOs list into compressed output
      return await CompressionService.CompressAsync(GetTravelRateTableByProposalResponse(proposalId, connInfo));
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// ToArray forces the rate tables to be read while the workspace is still open; a lazy sequence
    /// would be enumerated after disposal.
    /// </summary>
    private TravelRateTableResponse GetTravelRateTableResponse(ConnectionInfoDTO connInfo)
    {
      using (var ws = OpenWorkspace(connInfo))
      {
        var service = new TravelRateTableService(ws);
        return new TravelRateTableResponse()
        {
          TravelRateTables = service.GetTravelRateTables().ToArray()
        };
      }
    }

    /// <summary>
    /// Opens a separate workspace per request; the response object holds the table returned for the
    /// proposal and is returned after disposal.
    /// </summary>
    private TravelRateTableByProposalResponse GetTravelRateTableByProposalResponse(Guid proposalId, ConnectionInfoDTO connInfo)
    {
      using (var ws = OpenWorkspace(connInfo))
      {
        var service = new TravelRateTableService(ws);
        return new TravelRateTableByProposalResponse()
        {
          TravelRateTable = service.GetTravelRateTableByProposal(proposalId)
        };
      }
    }

    /// <summary>
    /// Unlike the plain Get action, the query string here wraps both the connection info and the
    /// proposal ID, each compressed separately.
    /// </summary>
    private TravelRateTableByProposalRequest GetTravelRateTableByProposalRequest(string request)
    {
      return CompressionService.Deserialize<TravelRateTableByProposalRequest>(request);
    }

    /// <summary>
    /// The proposal ID arrives compressed like the other payloads and is decompressed straight into
    /// a Guid.
    /// </summary>
    private async Task<Guid> GetProposalIdAsync(byte[] proposalId)
    {
      return await CompressionService.DecompressAsync<Guid>(proposalId);
    }
    #endregion
  }
}
