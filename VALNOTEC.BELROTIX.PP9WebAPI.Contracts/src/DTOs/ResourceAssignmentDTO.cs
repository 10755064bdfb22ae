/*
 * A resource placed on a task, linked by name to a burden pool, a rate band and an accounting
 * calendar, with an optional fee, two field maps and a spread.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ResourceAssignmentDTO
    {
        public string ResourceId;
        public string ResourceName;
        public string BurdenPoolName;
        public string RateBandName;
        public string AccountingCalendarName;
        public double? Fee;
        public Dictionary<string, string> ResourceFields;
        public Dictionary<string, string> PrpResourceFields;
        public SpreadDTO Spread;
        /// <summary>
        /// Starts out false unless it is set.
        /// </summary>
        public bool UseEquivalentHeads = false;
    }
}
