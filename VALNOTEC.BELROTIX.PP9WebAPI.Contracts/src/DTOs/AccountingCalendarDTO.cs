/*
 * Accounting calendar with a name and a description, mapping each date to a number of hours.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public sealed class AccountingCalendarDTO
    {
        public string Name;
        public string Description;
        public Dictionary<DateTime, double> AccountingCalendarHours;
    }
}
