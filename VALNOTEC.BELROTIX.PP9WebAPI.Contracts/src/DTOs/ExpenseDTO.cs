/*
 * One expense line: three optional rates paired with three quantities, a protected flag, name
 * links to a resource, a burden pool and a rate band, an optional fee and two field maps.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ExpenseDTO
    {
        public string Name;
        /// <summary>
        /// Rates are nullable but quantities are not, so an unset quantity reads as 0 while an
        /// unset rate stays null.
        /// </summary>
        public double? Rate;
        public double? Rate2;
        public double? Rate3;
        public double Quantity;
        public double Quantity2;
        public double Quantity3;
        public bool Protected;
        public string ResourceName;
        public string BurdenPoolName;
        public string RateBandName;
        public double? Fee;
        public Dictionary<string, string> ResourceFields;
        public Dictionary<string, string> PrpResourceFields;
    }
}
