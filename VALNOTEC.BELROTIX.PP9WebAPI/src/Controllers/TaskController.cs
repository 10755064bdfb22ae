/*
 * Returns the regular tasks of one proposal, identified by name and version, compressed as a
 * TaskResponse. It follows SummaryFieldController step for step. It deserializes the request,
 * resolves the connection info and decompresses the name-and-version DTO. It then opens a
 * workspace, finds the proposal and reads its regular tasks through ProposalService.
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
	/// Handles proposal task services
	/// </summary>
	public class TaskController : BaseController
	{
		/// <summary>
		/// Task get
		/// </summary>
		/// <param name="request">A byte array of a compressed TaskRequest</param>
		/// <returns>Byte array of TaskResponse</returns>
		[PP9ExceptionFilter]
		public async Task<byte[]> GetAsync(string request)
		{
			var taskRequest = GetTaskRequest(request);

			var connInfo = await GetConnectionInfoAsync(taskRequest.ConnectionInfo);

			var proposal = await GetProposalNameVersionAsync(taskRequest.ProposalNameVersion);

			var response = await CompressionService.CompressAsync(CreateTaskResponse(connInfo, proposal.Name, proposal.Version));

			return response;
		}

		#region Helpers

		private TaskResponse CreateTaskResponse(ConnectionInfoDTO connInfo, string proposalName, string proposalVersion)
		{
			using (var ws = OpenWorkspace(connInfo))
			{
				var service = new ProposalService(ws);

				// Both parts of the decompressed DTO, name and version, are passed to pick the
				// proposal whose tasks are read next.
				var proposal = service.FindProposal(proposalName, proposalVersion);

				var regularTasks = service.GetRegularTasks(proposal);

				// ToArray copies the tasks while the workspace is still open. The resulting array
				// is what gets compressed after the workspace is disposed.
				var response = new TaskResponse
				{
					Tasks = regularTasks.ToArray(),
				};

				return response;
			}
		}

		private static async Task<ProposalNameVersionDTO> GetProposalNameVersionAsync(byte[] compressedValue)
		{
			return await CompressionService.DecompressAsync<ProposalNameVersionDTO>(compressedValue);
		}

		private static TaskRequest GetTaskRequest(string request)
		{
			return CompressionService.Deserialize<TaskRequest>(request);
		}

		#endregion
	}
}
