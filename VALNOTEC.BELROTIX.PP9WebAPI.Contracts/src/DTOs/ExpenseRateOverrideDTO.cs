/*
 * Overrides up to three rates for one expense, and each of the three may be null.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ExpenseRateOverrideDTO
    {
        public string ExpenseName;
        public double? Rate;
        public double? Rate2;
        public double? Rate3;
    }
}
