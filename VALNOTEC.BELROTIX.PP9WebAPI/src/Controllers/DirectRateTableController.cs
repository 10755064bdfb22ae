/*
 * Serves three read-only direct rate table queries: one table by name, the table for one proposal,
 * and the list of all tables. Each public action follows the same path. It deserializes the
 * query-string payload with CompressionService and resolves the connection details. It then calls
 * a synchronous helper that opens a workspace, queries DirectRateTableService and builds a
 * response DTO. Finally it compresses that DTO into the returned byte array. Every helper opens
 * and disposes its own workspace, so no workspace is shared between requests.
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
	/// Handles proposal direct rate table services
	/// </summary>
	public class DirectRateTableController : BaseController
	{
		/// <summary>
		/// Direct rate table get
		/// </summary>
		/// <param name="request">A byte array of a compressed DirectRateTableRequest</param>
		/// <returns>Direct rate table </returns>
		[PP9ExceptionFilter]
		public async Task<byte[]> GetAsync(string request)
		{
			// The table name is not a plain field of the request; it is a nested compressed byte
			// array that GetTableNameAsync unpacks after the connection info has been resolved.
			var tableRequest = GetDirectRateTableRequest(request);

			var connInfo = await GetConnectionInfoAsync(tableRequest.ConnectionInfo);

			var tableName = await GetTableNameAsync(tableRequest.DirectRateTable);

			// The helper runs synchronously and disposes its workspace before compression starts,
			// so only the finished DirectRateTableResponse is compressed. LoadRates is passed
			// through to the service unchanged.
			var response = await CompressionService.CompressAsync(GetDirectRateTableResponse(connInfo, tableName, tableRequest.LoadRates));

			return response;
		}

		/// <summary>
		/// Direct rate table by proposal get
		/// </summary>
		/// <param name="request">A byte array of a compressed DirectRateTableByProposalRequest</param>
		/// <returns>Direct rate table of the proposal</returns>
		[PP9ExceptionFilter]
		[HttpGet]
		[Route("api/DirectRateTableByProposal")]
		public async Task<byte[]> GetDirectRateTableByProposalAsync(string request)
		{
			// Unlike GetAsync, the proposal identifier is taken as-is from the deserialized
			// request; it is not decompressed separately.
			var proposalRequest = GetDirectRateTableByProposalRequest(request);

			var connInfo = await GetConnectionInfoAsync(proposalRequest.ConnectionInfo);

			var response = await CompressionService.CompressAsync(GetDirectRateTableByProposalResponse(connInfo, proposalRequest.Proposal, proposalRequest.LoadRates));

			return response;

		}

		/// <summary>
		/// Direct rate table get
		/// </summary>
		/// <param name="request">A byte array of a compressed ConnectionInfoRequest</param>
		/// <returns>Collection of direct rate tables</returns>
		[PP9ExceptionFilter]
		[HttpGet]
		[Route("api/DirectRateTables")]
		public async Task<byte[]> GetDirectRateTablesAsync(string request)
		{
			// The whole query string is treated as connection info, because this action takes no
			// filter. The result covers every table the service returns.
			var connInfo = await GetConnectionInfoAsync(request);

			var response = await CompressionService.CompressAsync(GetDirectRateTablesResponse(connInfo));

			return response;
		}

		#region Helpers

		private DirectRateTableResponse GetDirectRateTableResponse(ConnectionInfoDTO connInfo, string tableName, bool loadRates)
		{
			// The workspace is disposed when this block exits, including on an exception, so the
			// response must already hold all its data when it is returned.
			using (var ws = OpenWorkspace(connInfo))
			{
				var service = new DirectRateTableService(ws);

				var response = new DirectRateTableResponse
				{
					DirectRateTable = service.GetDirectRateTable(tableName, loadRates),
				};

				return response;
			}
		}

		private DirectRateTableResponse GetDirectRateTableByProposalResponse(ConnectionInfoDTO connInfo, Guid proposalId, bool loadRates)
		{
			using (var ws = OpenWorkspace(connInfo))
			{
				var service = new DirectRateTableService(ws);

				var response = new DirectRateTableResponse
				{
					DirectRateTable = service.GetDirectRateTableByProposal(proposalId, loadRates),
				};

				return response;
			}
		}

		private DirectRateTablesResponse GetDirectRateTablesResponse(ConnectionInfoDTO connInfo)
		{
			using (var ws = OpenWorkspace(connInfo))
			{
				var service = new DirectRateTableService(ws);

				// ToArray materializes the sequence while the workspace is still open, so no
				// enumeration is left until after the workspace is disposed.
				var response = new DirectRateTablesResponse
				{
					DirectRateTables = service.GetDirectRateTables().ToArray(),
				};

				return response;
			}
		}

		/// <summary>
		/// The decompressed string becomes the table name passed to
		/// DirectRateTableService.GetDirectRateTable.
		/// </summary>
		private async Task<string> GetTableNameAsync(byte[] directRateTable)
		{
			return await CompressionService.DecompressAsync<string>(directRateTable);
		}

		private static DirectRateTableRequest GetDirectRateTableRequest(string request)
		{
			return CompressionService.Deserialize<DirectRateTableRequest>(request);
		}

		private static DirectRateTableByProposalRequest GetDirectRateTableByProposalRequest(string request)
		{
			return CompressionService.Deserialize<DirectRateTableByProposalRequest>(request);
		}

		#endregion
	}
}
