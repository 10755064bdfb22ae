using VALNOTEC.BELROTIX.PP9WebAPI.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
  /// <summary>
  /// Proposal web API controller.
  /// </summary>
  /// <seealso cref="VALNOTEC.BELROTIX.PP9WebAPI.Controllers.BaseController" />
  public class ProposalController : BaseController
  {
    #region Methods
    /// <summary>
    /// Gets the proposals.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>A task returning the requested proposals.</returns>
    [PP9ExceptionFilter]
    public async Task<byte[]> GetAsync(string request)
    {
      // DTO to hold the request data.
      ConnectionInfoDTO connInfo = await GetConnectionInfoAsync(request);

      // Listing proposals needs only connection info; the whole list is read inside the workspace
      // and then compressed.
      return await CompressionService.CompressAsync(CreateProposalResponse(connInfo));
    }

    /// <summary>
    /// Posts a proposal to the database.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>A task returning the status of the create operation.</returns>
    [PP9ExceptionFilter]
    public async Task<HttpResponseMessage> PostAsync([FromBody] ProposalRequest request)
    {
      // Get the custom DTO object that holds the decompressed settings required to connect to the server.
      ConnectionInfoDTO connInfo = await GetConnectionInfoAsync(request.ConnectionInfo);

      // Convert the decompressed ProposalDTO string into the actual DTO object.
      ProposalDTO proposalDTO = await CreateProposalDTOAsync(request.Proposal);

      // Runs synchronously inside its own workspace; any failure throws through to the exception
      // filter, so Created is returned only on success.
      CreateProposal(connInfo, proposalDTO);

      // The body names the created proposal, for example "Budget, Ver. 2".
      return Request.CreateResponse(HttpStatusCode.Created, string.Concat(proposalDTO.Name, ", Ver. ", proposalDTO.Version));
    }
    #endregion

    #region Private Methods
    private static async Task<ProposalDTO> CreateProposalDTOAsync(byte[] data)
    {
      // An empty array is treated the same as null, unlike the connection info check, which
      // rejects only null.
      if (data == null || data.Length == 0)
      {
        throw new ArgumentNullException("Proposal", "Proposal cannot be null");
      }

      // Decompress the contents of the ProposalDTO.
      return await CompressionService.DecompressAsync<ProposalDTO>(data);
    }

    /// <summary>
    /// ToArray reads the proposals before the workspace is disposed at the end of the using block.
    /// </summary>
    private ProposalListResponse CreateProposalResponse(ConnectionInfoDTO connInfo)
    {
      using (var ws = OpenWorkspace(connInfo))
      {
        var service = new ProposalService(ws);
        return new ProposalListResponse()
        {
          Proposals = service.GetProposals().ToArray()
        };
      }
    }

    private void CreateProposal(ConnectionInfoDTO connInfo, ProposalDTO proposal)
    {
      using (var ws = OpenWorkspace(connInfo))
      {
        var service = new ProposalService(ws);
        service.Create(proposal);
      }
    }
    #endregion
  }
}
