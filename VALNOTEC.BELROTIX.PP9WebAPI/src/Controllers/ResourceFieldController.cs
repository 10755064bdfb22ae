/*
 * Returns resource field definitions as compressed ResourceFieldResponse bytes, either all of them
 * or only those for one proposal. Both actions unpack the request and obtain the connection
 * details. They then call a helper that opens a workspace, reads from ResourceFieldService and
 * copies the result into an array before the workspace is disposed. Compression of the response
 * happens only after that.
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
	/// Handles proposal's resource field services
	/// </summary>
	public class ResourceFieldController : BaseController
	{
		/// <summary>
		/// Resource field get
		/// </summary>
		/// <param name="request">A byte array of a compressed ConnectionInfoRequest</param>
		/// <returns>Byte array of ResourceFieldResponse</returns>
		[PP9ExceptionFilter]
		public async Task<byte[]> GetAsync(string request)
		{
			// The raw query string goes straight to the connection lookup, because this action
			// takes no other parameters.
			var connInfo = await GetConnectionInfoAsync(request);

			var response = await CompressionService.CompressAsync(GetResourceFieldResponse(connInfo));

			return response;
		}

		/// <summary>
		/// Resource field get
		/// </summary>
		/// <param name="request">A byte array of a compressed ResourceFieldByProposalRequest</param>
		/// <returns>Resource field by proposal info</returns>
		[PP9ExceptionFilter]
		[HttpGet]
		[Route("api/ResourceFieldByProposal")]
		public async Task<byte[]> GetResourceFieldByProposal(string request)
		{
			var resourceFieldRequest = GetResourceFieldByProposalRequest(request);

			var connInfo = await GetConnectionInfoAsync(resourceFieldRequest.ConnectionInfo);

			// The proposal id arrives as its own compressed byte array and is decompressed into a
			// Guid. This is awaited only after the connection info has been resolved.
			var proposalId = await GetProposalIdAsync(resourceFieldRequest.ProposalId);

			var response = await CompressionService.CompressAsync(GetResourceFieldByProposalResponse(proposalId, connInfo));

			return response;
		}

		#region Helpers

		private ResourceFieldResponse GetResourceFieldResponse(ConnectionInfoDTO connInfo)
		{
			using (var ws = OpenWorkspace(connInfo))
			{
				var service = new ResourceFieldService(ws);

				// ToArray runs inside the using block, so all fields are read before the workspace
				// is disposed.
				var response = new ResourceFieldResponse
				{
					ResourceFields = service.GetResourceFields().ToArray()
				};

				return response;

			}
		}
		
		private ResourceFieldResponse GetResourceFieldByProposalResponse(Guid proposalId, ConnectionInfoDTO connInfo)
		{
			using (var ws = OpenWorkspace(connInfo))
			{
				// The service is created per call and is bound to this one workspace; it does not
				// outlive the using block.
				var service = new ResourceFieldService(ws);

				var response = new ResourceFieldResponse
				{
					ResourceFields = service.GetResourceFieldsByProposal(proposalId).ToArray()
				};

				return response;

			}
		}
		
		private ResourceFieldByProposalRequest GetResourceFieldByProposalRequest(string request)
		{
			return CompressionService.Deserialize<ResourceFieldByProposalRequest>(request);
		}

		/// <summary>
		/// Decompresses the payload as a Guid. This value is the only proposal filter passed to
		/// GetResourceFieldsByProposal.
		/// </summary>
		private async Task<Guid> GetProposalIdAsync(byte[] proposalId)
		{
			return await CompressionService.DecompressAsync<Guid>(proposalId);
		}

		#endregion
	}
}
