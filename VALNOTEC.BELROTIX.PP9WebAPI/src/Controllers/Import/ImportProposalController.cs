using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Services;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using System.Threading.Tasks;
using System.Web.Http;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers.Import
{
  /// <summary>
  /// Import proposal web API controller.
  /// </summary>
  /// <seealso cref="VALNOTEC.BELROTIX.PP9WebAPI.Controllers.BaseController" />
  public class ImportProposalController : BaseController
  {
    #region Methods
    /// <summary>
    /// Gets the proposal.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>A task returning the proposal.</returns>
    [PP9ExceptionFilter]
    public async Task<byte[]> GetAsync(string request)
    {
      // Convert the contents of the query string (GET) into a ProposalRequest object.
      ProposalRequest requestData = GetImportProposalRequest(request);

      // Get the custom DTO object that holds the decompressed settings required to connect to the server.
      ConnectionInfoDTO connInfo = await GetConnectionInfoAsync(requestData.ConnectionInfo);

      // Mappings arrive compressed and tell the import service how to shape the returned proposal.
      ImportProposalMappings mappings = await GetImportProposalMappingsAsync(requestData.Mappings);

      // Convert the ImportProposal object into compressed output
      return await CompressionService.CompressAsync(GetImportProposalResponse(connInfo, mappings));
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The proposal is fetched and assigned inside the using block, so the workspace is still open
    /// while it is read.
    /// </summary>
    private ProposalResponse GetImportProposalResponse(ConnectionInfoDTO connInfo, ImportProposalMappings mappings)
    {
      using (var ws = OpenWorkspace(connInfo))
      {
        var service = new ImportProposalService(ws);
        return new ProposalResponse()
        {
          Proposal = service.GetProposal(mappings)
        };
      }
    }

    /// <summary>
    /// A null or invalid mappings payload is not checked here and fails inside decompression.
    /// </summary>
    private async Task<ImportProposalMappings> GetImportProposalMappingsAsync(byte[] mappings)
    {
      return await CompressionService.DecompressAsync<ImportProposalMappings>(mappings);
    }

    /// <summary>
    /// The query string is a serialized ProposalRequest whose members are each compressed.
    /// </summary>
    private static ProposalRequest GetImportProposalRequest(string request)
    {
      return CompressionService.Deserialize<ProposalRequest>(request);
    }
    #endregion
  }
}
