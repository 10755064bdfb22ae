/*
 * Adds travel settings to the rate table buffer: an original name, rental car rate and quantity
 * switches, day counts per week and month, and a multi-currency flag.
 */
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.Library;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="TravelRateTable" />.
    /// </summary>
    public sealed class TravelRateTableDataBuffer : RateTableDataBuffer
    {
        internal string OriginalName;
        internal bool EnableWeeklyRentalCarRate;
        internal bool EnableMonthlyRentalCarRate;
        internal bool EnableMultiRentalCarQty;
        internal double DaysPerWeek;
        internal double DaysPerMonth;
        internal bool MultiCurrency;

        internal bool EnableMultiRentalCarRate
        {
            // Derived, with no field of its own; EnableMultiRentalCarQty does not affect it.
            get => EnableWeeklyRentalCarRate || EnableMonthlyRentalCarRate;
        }

        private TravelRateTableDataBuffer() { }
    }
}
