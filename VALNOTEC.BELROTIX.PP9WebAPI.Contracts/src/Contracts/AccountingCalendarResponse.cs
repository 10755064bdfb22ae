/*
 * Response carrying the accounting calendars returned for a request, each with its hours by date.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public sealed class AccountingCalendarResponse : BaseResponse
    {
        public AccountingCalendarDTO[] AccountingCalendars { get; set; }                       
    }
}
