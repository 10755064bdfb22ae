/*
 * Checks SpreadUtils in three ways: loading an amount over a timescale, folding monthly values
 * into quarters, and flexing a discrete spread to a new length.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using Xunit;

namespace VALNOTEC.ProPricer.Tests
{
    public class SpreadTests
    {
        [Fact]
        public void LoadRepeatsTheAmountInEveryTimescalePeriod()
        {
            // Nine months from January to September cover three quarters, which are indexed 0 to 2
            // below.
            var period = new TimePeriod(TimeUnit.Month, TimeFrame.FromMonth(2024, 1), TimeFrame.FromMonth(2024, 9));

            var spread = SpreadUtils.GenerateSpread(100, period, TimeUnit.Quarter, 2, SpreadMethod.Load, null).ToList();

            Assert.Equal(new[] { 0, 1, 2 }, spread.Select(p => p.Key));
            Assert.All(spread, p => Assert.Equal(100.0, p.Value));
        }

        [Fact]
        public void MonthlySpreadCompressesIntoQuarterTotals()
        {
            var months = new[]
            {
                new KeyValuePair<TimeFrame, double>(TimeFrame.FromMonth(2024, 2), 10),
                new KeyValuePair<TimeFrame, double>(TimeFrame.FromMonth(2024, 3), 20),
                new KeyValuePair<TimeFrame, double>(TimeFrame.FromMonth(2024, 4), 5),
            };

            var quarters = SpreadUtils.CompressMonthlySpread(months, TimeUnit.Quarter).ToList();

            Assert.Equal(new[] { TimeFrame.FromQuarter(2024, 1), TimeFrame.FromQuarter(2024, 2) }, quarters.Select(p => p.Key));
            // February and March fall in the first quarter and add up to 30, while April alone
            // starts the second quarter with 5.
            Assert.Equal(new[] { 30.0, 5.0 }, quarters.Select(p => p.Value));
        }

        [Fact]
        public void FlexingADiscreteSpreadKeepsItsTotal()
        {
            double[] flexed = SpreadUtils.FlexDiscreteSpread(new[] { 30.0, 60.0 }, 3);

            Assert.Equal(3, flexed.Length);
            // Values of 30 and 60 spread over three slots must still total 90.
            Assert.Equal(90.0, flexed.Sum(), 9);
        }
    }
}
