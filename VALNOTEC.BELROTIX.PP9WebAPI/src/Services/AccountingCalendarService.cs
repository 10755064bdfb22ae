/*
 * Builds accounting calendar DTOs, each holding a name, a description and a date-to-hours map,
 * from either the workspace's global library or one proposal's library. Both public methods are
 * lazy iterators that share the private DTO builder, so nothing runs until the caller enumerates.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    using System;
    using System.Collections.Generic;
    using DTOs;
    using ProPricer.Model;

    /// <seealso cref="VALNOTEC.BELROTIX.PP9WebAPI.Services.WorkspaceBaseService" />
    public class AccountingCalendarService : WorkspaceBaseService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountingCalendarService"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public AccountingCalendarService(Workspace workspace) : base(workspace) { }

        /// <summary>
        /// Gets the accounting calendars.
        /// </summary>
        public IEnumerable<AccountingCalendarDTO> GetAccountingCalendars()
        {
            foreach (var calendar in Workspace.GlobalLibrary.AccountingCalendars.Items(false))
            {
                yield return CreateAccountingCalendarDTO(calendar);
            }
        }

        /// <summary>
        /// Gets the accounting calendars by proposal.
        /// </summary>
        /// <param name="proposalId">The proposal identifier.</param>
        public IEnumerable<AccountingCalendarDTO> GetAccountingCalendarsByProposal(Guid proposalId)
        {
            // Because this method is an iterator, the lookup, the not-found exception and Open all
            // run only when enumeration starts, not when the method is called.
            var proposal = Workspace.Proposals.Find(proposalId);

            if (proposal == null)
                throw new Exception($"Proposal {proposalId} not found");

            proposal.Open();
            // The proposal stays open while the caller consumes results. The finally block closes
            // it when enumeration ends, throws or is disposed early, and an enumerator abandoned
            // without disposal leaves the proposal open.
            try
            {
                foreach (var calendar in proposal.Library.AccountingCalendars.Items(false))
                {
                    yield return CreateAccountingCalendarDTO(calendar);
                }
            }
            finally
            {
                proposal.Close();
            }
        }

        private AccountingCalendarDTO CreateAccountingCalendarDTO(AccountingCalendar calendar)
        {
            var hours = new Dictionary<DateTime, double>();

            if (calendar.Hours.Count > 0)
            {
                foreach (var hour in calendar.Hours)
                {
                    // Each key is unwrapped with .Value, and Dictionary.Add throws if two entries
                    // give the same date.
                    hours.Add(hour.Key.Value, hour.Value);
                }
            }

            return new AccountingCalendarDTO
            {
                Name = calendar.Name,
                Description = calendar.Description,
                AccountingCalendarHours = hours
            };
        }
    }
}
