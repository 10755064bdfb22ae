/*
 * Travel rate table header: days per week and per month, flags that enable weekly and monthly
 * rental car rates and quantities, a multi-currency flag and a timescale.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class TravelRateTableDTO
    {
        public string Name;
        public string Description;
        /// <summary>
        /// Both day counts are doubles, so they may hold fractional values.
        /// </summary>
        public double DaysPerWeek;
        public double DaysPerMonth;
        public bool EnableWeeklyRentalCarRate;
        public bool EnableWeeklyRentalCarQty;
        public bool EnableMonthlyRentalCarRate;
        public bool EnableMonthlyRentalCarQty;
        public bool MultiCurrency;
        public byte Timescale;
    }
}
