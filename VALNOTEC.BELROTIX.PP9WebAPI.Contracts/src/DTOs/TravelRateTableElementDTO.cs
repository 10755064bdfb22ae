/*
 * One travel entry of a travel rate table, with its resource, comments and resource fields, and a
 * rate row for each expense.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class TravelRateTableElementDTO
    {
        public string TravelName;
        public string TravelDescription;
        public string ResourceName;
        public string Comments;
        public TravelRateTableElementExpenseDTO[] Expenses;
        public Dictionary<string, string> ResourceFields;
    }
}
