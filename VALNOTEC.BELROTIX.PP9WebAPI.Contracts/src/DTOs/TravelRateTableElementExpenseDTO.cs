/*
 * One expense row of a travel rate table element: its position and names, three RateInfo sets each
 * with its own default-override flag, an ActualRate2 value and resource fields.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class TravelRateTableElementExpenseDTO
    {
        public int Position;
        public string ExpenseName;
        public string ResourceName;
        /// <summary>
        /// Each flag here is paired with the RateInfo set of the same number: RateInfo, RateInfo2
        /// or RateInfo3.
        /// </summary>
        public bool IsDefaultRateOverride;
        public bool IsDefaultRate2Override;
        public bool IsDefaultRate3Override;
        public double ActualRate2;
        public RateInfoDTO RateInfo;
        public RateInfoDTO RateInfo2;
        public RateInfoDTO RateInfo3;
        public Dictionary<string, string> ResourceFields;
    }
}
