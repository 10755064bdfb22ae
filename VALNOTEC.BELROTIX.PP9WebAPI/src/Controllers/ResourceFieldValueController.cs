/*
 * Looks up the values of a named resource field and returns them as a compressed
 * ResourceFieldValueResponse, either across the workspace or limited to one proposal. Each action
 * deserializes the request and resolves the connection details. It then decompresses the field
 * name, and in the proposal variant the proposal Guid, from separate byte arrays. A helper opens a
 * workspace, queries ResourceFieldValueService and materializes the values. The response DTO is
 * compressed only after the workspace is closed.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using VALNOTEC.ProPricer.Model;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
	/// <summary>
	/// Handles proposal's resource field value services
	/// </summary>
	public class ResourceFieldValueController : BaseController
	{
		/// <summary>
		/// Resource field value get
		/// </summary>
		/// <param name="request">A byte array of a compressed ResourceFieldValueRequest</param>
		/// <returns>Byte array of ResourceFieldValueResponse</returns>
		[PP9ExceptionFilter]
		public async Task<byte[]> GetAsync(string request)
		{
			// The request carries the field name as a compressed byte array, not a string, so it
			// must pass through GetResourceFieldNameAsync before use.
			var valueRequest = GetResourceFieldValueRequest(request);

			var connInfo = await GetConnectionInfoAsync(valueRequest.ConnectionInfo);

			var resourceFieldName = await GetResourceFieldNameAsync(valueRequest.ResourceFieldName);

			var response = await CompressionService.CompressAsync(GetResourceFieldValueResponse(connInfo, resourceFieldName));

			return response;
		}

		/// <summary>
		/// Resource field value get
		/// </summary>
		/// <param name="request">A byte array of a compressed ResourceFieldValueByProposalRequest</param>
		/// <returns>Resource field values by proposal</returns>
		[PP9ExceptionFilter]
		[HttpGet]
		[Route("api/ResourceFieldValueByProposal")]
		public async Task<byte[]> GetResourceFieldValueByProposal(string request)
		{
			var valueRequest = GetResourceFieldValueByProposalRequest(request);

			var connInfo = await GetConnectionInfoAsync(valueRequest.ConnectionInfo);

			// The name and the proposal id are decompressed one after the other. Both happen
			// before the helper opens a workspace, so a malformed payload fails without a
			// workspace ever being opened.
			var resourceFieldName = await GetResourceFieldNameAsync(valueRequest.ResourceFieldName);
			var proposalId = await GetProposalIdAsync(valueRequest.ProposalId);

			var response = await CompressionService.CompressAsync(GetResourceFieldValueByProposalResponse(proposalId, connInfo, resourceFieldName));

			return response;
		}

		#region Helpers

		private ResourceFieldValueResponse GetResourceFieldValueResponse(ConnectionInfoDTO connInfo, string resourceFieldName)
		{
			using (var ws = OpenWorkspace(connInfo))
			{
				var service = new ResourceFieldValueService(ws);

				// ToArray reads all values while the workspace is open. If the service returns an
				// empty sequence, ValueList is an empty array rather than null.
				var response = new ResourceFieldValueResponse
				{
					ValueList = service.GetResourceFieldValues(resourceFieldName).ToArray()
				};

				return response;

			}
		}
		
		/// <summary>
		/// The parameter order is proposal id, then connection, then field name, which differs from
		/// GetResourceFieldValueResponse; callers must match it.
		/// </summary>
		private ResourceFieldValueResponse GetResourceFieldValueByProposalResponse(Guid proposalId, ConnectionInfoDTO connInfo, string resourceFieldName)
		{
			using (var ws = OpenWorkspace(connInfo))
			{
				var service = new ResourceFieldValueService(ws);

				var response = new ResourceFieldValueResponse
				{
					ValueList = service.GetResourceFieldValuesByProposal(proposalId, resourceFieldName).ToArray()
				};

				return response;

			}
		}

		private async Task<string> GetResourceFieldNameAsync(byte[] resourceField)
		{
			return await CompressionService.DecompressAsync<string>(resourceField);
		}

		private static ResourceFieldValueRequest GetResourceFieldValueRequest(string request)
		{
			return CompressionService.Deserialize<ResourceFieldValueRequest>(request);
		}
		
		private static ResourceFieldValueByProposalRequest GetResourceFieldValueByProposalRequest(string request)
		{
			return CompressionService.Deserialize<ResourceFieldValueByProposalRequest>(request);
		}

		/// <summary>
		/// The Guid produced here is the only proposal filter passed to
		/// GetResourceFieldValuesByProposal.
		/// </summary>
		private async Task<Guid> GetProposalIdAsync(byte[] proposalId)
		{
			return await CompressionService.DecompressAsync<Guid>(proposalId);
		}

		#endregion
	}
}
