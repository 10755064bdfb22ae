/*
 * Returns the summary field definitions of one proposal, identified by name and version,
 * compressed as a SummaryFieldDefinitionResponse. The request is deserialized, its connection info
 * resolved and its ProposalNameVersionDTO decompressed. The helper then opens a workspace, finds
 * the proposal through ProposalService and reads its definitions before disposing the workspace.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using VALNOTEC.ProPricer.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
	/// <summary>
	/// Handles proposal's summary field services
	/// </summary>
	public class SummaryFieldController : BaseController
	{
		/// <summary>
		/// Summary field get
		/// </summary>
		/// <param name="request">A byte array of a compressed SummaryFieldRequest</param>
		/// <returns>The summary field</returns>
		[PP9ExceptionFilter]
		public async Task<byte[]> GetAsync(string request)
		{
			var summaryFieldRequest = GetSummaryFieldRequest(request);

			var connInfo = await GetConnectionInfoAsync(summaryFieldRequest.ConnectionInfo);

			// Name and version come packed together in one compressed DTO rather than as two
			// separate request fields.
			var proposal = await GetProposalNameVersionAsync(summaryFieldRequest.ProposalNameVersion);

			var response = await CompressionService.CompressAsync(CreateSummaryFieldResponse(connInfo, proposal.Name, proposal.Version));

			return response;
		}

		#region Helpers

		private SummaryFieldDefinitionResponse CreateSummaryFieldResponse(ConnectionInfoDTO connInfo, string proposalName, string proposalVersion)
		{
			using (var ws = OpenWorkspace(connInfo))
			{
				var service = new ProposalService(ws);
				
				// The proposal must be found first, because the definitions are read from the
				// proposal object and not by name. The same ProposalService instance serves both
				// calls.
				var proposal = service.FindProposal(proposalName, proposalVersion);

				var summaryFields = service.GetSummaryFieldDefinitions(proposal);

				// ToArray copies the definitions while the workspace is still open, before the
				// using block disposes it.
				var response = new SummaryFieldDefinitionResponse
				{
					SummaryFields = summaryFields.ToArray(),
				};

				return response;

			}
		}

		private static async Task<ProposalNameVersionDTO> GetProposalNameVersionAsync(byte[] compressedValue)
		{
			return await CompressionService.DecompressAsync<ProposalNameVersionDTO>(compressedValue);
		}

		private static SummaryFieldRequest GetSummaryFieldRequest(string request)
		{
			return CompressionService.Deserialize<SummaryFieldRequest>(request);
		}

		#endregion
	}
}
