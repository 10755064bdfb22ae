/*
 * One resource row of a direct rate table, linking the resource by name to its indirect pool, rate
 * band and accounting calendar, with its rate info.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class DirectRateTableElementDTO
    {
        public string ResourceName;
        public string ResourceDescription;
        public string ResourceType;
        public string IndirectPoolName;
        public string ResourceClassName;
        public string ResourceRateType;
        public string RateBandName;
        public string AccountingCalendarName;
        /// <summary>
        /// BTLPosition is a 16-bit short, so its values must lie between -32768 and 32767.
        /// </summary>
        public short BTLPosition;
        public Dictionary<string, string> ResourceFields;
        public RateInfoDTO RateInfo;
    }
}
