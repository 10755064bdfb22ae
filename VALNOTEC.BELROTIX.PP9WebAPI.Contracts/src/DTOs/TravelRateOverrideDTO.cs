/*
 * Expense rate overrides grouped under one destination name.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class TravelRateOverrideDTO
    {
        public string DestinationName;
        public ExpenseRateOverrideDTO[] ExpenseRateOverrides;
    }
}
