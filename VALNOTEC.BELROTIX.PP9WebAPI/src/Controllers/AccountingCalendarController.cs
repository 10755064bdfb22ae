/*
 * Serves accounting calendars as compressed byte arrays, either every calendar the service returns
 * or only those tied to one proposal. Each public action first resolves connection info. It then
 * builds a response synchronously inside a workspace opened from that connection, and passes the
 * finished response to CompressionService.CompressAsync. The by-proposal action first deserializes
 * a request object, then decodes its ConnectionInfo and ProposalId parts one after the other.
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
    public class AccountingCalendarController : BaseController
    {
        [PP9ExceptionFilter]
        public async Task<byte[]> GetAsync(string request)
        {
            // The raw request string goes straight to connection lookup; this action reads nothing
            // else from it.
            var connInfo = await GetConnectionInfoAsync(request);

            // The builder runs as the argument expression, so the workspace is already disposed
            // before compression begins.
            return await CompressionService.CompressAsync(GetAccountingCalendarResponse(connInfo));
        }

        [PP9ExceptionFilter]
        [HttpGet, Route("api/AccountingCalendarByProposal")]
        public async Task<byte[]> GetAccountingCalendarByProposalAsync(string request)
        {
            // The outer string is deserialized without awaiting; only the two inner parts are
            // decoded asynchronously.
            var calendarRequest = GetAccountingCalendarByProposalRequest(request);
            var connInfo = await GetConnectionInfoAsync(calendarRequest.ConnectionInfo);
            // The proposal id arrives as a compressed byte array and is decompressed into a Guid.
            var proposalId = await GetProposalIdAsync(calendarRequest.ProposalId);

            return await CompressionService.CompressAsync(GetAccountingCalendarByProposalResponse(proposalId, connInfo));
        }

        private AccountingCalendarResponse GetAccountingCalendarResponse(ConnectionInfoDTO connInfo)
        {
            using (var workspace = OpenWorkspace(connInfo))
            {
                var service = new AccountingCalendarService(workspace);

                // ToArray enumerates the calendars while the workspace is still open, so the
                // response holds a finished array when the using block disposes it.
                return new AccountingCalendarResponse
                {
                    AccountingCalendars = service.GetAccountingCalendars().ToArray()
                };
            }
        }

        private AccountingCalendarResponse GetAccountingCalendarByProposalResponse(Guid proposalId, ConnectionInfoDTO connInfo)
        {
            using (var workspace = OpenWorkspace(connInfo))
            {
                var service = new AccountingCalendarService(workspace);

                return new AccountingCalendarResponse
                {
                    AccountingCalendars = service.GetAccountingCalendarsByProposal(proposalId).ToArray()
                };
            }
        }

        private AccountingCalendarByProposalRequest GetAccountingCalendarByProposalRequest(string request)
        {
            return CompressionService.Deserialize<AccountingCalendarByProposalRequest>(request);
        }

        /// <summary>
        /// Decompression errors propagate to the caller unchanged.
        /// </summary>
        private async Task<Guid> GetProposalIdAsync(byte[] proposalId)
        {
            return await CompressionService.DecompressAsync<Guid>(proposalId);
        }
    }
}
