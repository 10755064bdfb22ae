/*
 * A travel placed on a task: its destination and comment, name links to a resource, burden pool
 * and rate band, two field maps, a spread, its expense lines, a head count and a number of days.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class TravelAssignmentDTO
    {
        public string Name;
        public string Description;
        public string DestinationName;
        public string DestinationDescription;
        public string Comment;
        public string ResourceName;
        public string BurdenPoolName;
        public string RateBandName;
        public Dictionary<string, string> ResourceFields;
        public Dictionary<string, string> PrpResourceFields;
        public SpreadDTO Spread;
        public ExpenseDTO[] Expenses;
        /// <summary>
        /// People is a short and Days is a double, so fractional days fit; among the numbers only
        /// Fee is nullable.
        /// </summary>
        public short People;
        public double Days;
        public double? Fee;
    }
}
