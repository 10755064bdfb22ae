using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Services;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers.Import
{
  /// <summary>
  /// Import resource field web API controller.
  /// </summary>
  /// <seealso cref="VALNOTEC.BELROTIX.PP9WebAPI.Controllers.BaseController" />
  public class ImportResourceFieldController : BaseController
  {
    #region Methods
    /// <summary>
    /// Gets the import resource field.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>A task returning the import resource field.</returns>
    [PP9ExceptionFilter]
    public async Task<byte[]> GetAsync(string request)
    {
      // Convert the contents of the query string (GET) into a ResourceFieldRequest object.
      ResourceFieldRequest requestData = GetImportResourceFieldRequest(request);

      // Get the custom DTO object that holds the decompressed settings required to connect to the server.
      ConnectionInfoDTO connInfo = await GetConnectionInfoAsync(requestData.ConnectionInfo);

      // Decompress the proposal ID.
      Guid proposalId = await GetProposalIdAsync(requestData.ProposalId);

      // Convert the ResourceFieldDTOs list into compressed output
      return await CompressionService.CompressAsync(GetImportResourceFieldResponse(connInfo, proposalId));
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// ToArray reads the resource fields while the workspace is open; deferred enumeration would
    /// run after disposal.
    /// </summary>
    private ResourceFieldResponse GetImportResourceFieldResponse(ConnectionInfoDTO connInfo, Guid proposalId)
    {
      using (var ws = OpenWorkspace(connInfo))
      {
        var service = new PP9WebAPI.Import.Services.ResourceFieldService(ws);
        return new ResourceFieldResponse()
        {
          ResourceFields = service.GetResourceFields(proposalId).ToArray()
        };
      }
    }

    /// <summary>
    /// Same decoding as the travel rate table controller: compressed bytes straight to a Guid.
    /// </summary>
    private async Task<Guid> GetProposalIdAsync(byte[] proposalId)
    {
      return await CompressionService.DecompressAsync<Guid>(proposalId);
    }

    /// <summary>
    /// The query string is a serialized ResourceFieldRequest holding compressed connection info and
    /// a compressed proposal ID.
    /// </summary>
    private static ResourceFieldRequest GetImportResourceFieldRequest(string request)
    {
      return CompressionService.Deserialize<ResourceFieldRequest>(request);
    }
    #endregion
  }
}
