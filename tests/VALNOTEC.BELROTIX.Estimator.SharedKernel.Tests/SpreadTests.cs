/*
 * Checks two SpreadUtils helpers on monthly periods made by the Months helper. One repeats a
 * weight curve across a span and scales it to a total; the other folds monthly values into totals
 * per year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Tests
{
    public class SpreadTests
    {
        private static TimePeriod Months(int year, int month, int count) =>
            new TimePeriod(new TimeFrame(new DateTime(year, month, 1), TimeUnit.Month), count);

        [Fact]
        public void A_repeating_average_repeats_the_curve_weights_normalised_to_the_amount()
        {
            // Worked: weights 2, 1, 1 repeat over five months as 2, 1, 1, 2, 1, which sum to 7.
            // Then 70 / 7 = 10 per unit of weight gives 20, 10, 10, 20, 10.
            var spread = SpreadUtils.RepeatingAverageDistribution(70, Months(2024, 1, 5), TimeUnit.Month, 2, new double[] { 2, 1, 1 })
                .Select(p => p.Value).ToArray();

            Assert.Equal(new double[] { 20, 10, 10, 20, 10 }, spread);
        }

        [Fact]
        public void A_monthly_spread_compresses_into_the_years_holding_its_months()
        {
            var monthly = new[] { 1.0, 2.0, 3.0, 4.0 }
                .Select((v, i) => new KeyValuePair<TimeFrame, double>(new TimeFrame(new DateTime(2023, 11, 1), TimeUnit.Month) + i, v));

            // Worked: November and December 2023 hold 1 and 2, which sum to 3; January and
            // February 2024 hold 3 and 4, which sum to 7.
            var yearly = SpreadUtils.CompressMonthlySpread(monthly, TimeUnit.Year).ToArray();

            Assert.Equal(new[] { 2023, 2024 }, yearly.Select(p => p.Key.Year));
            Assert.Equal(new[] { 3.0, 7.0 }, yearly.Select(p => p.Value));
        }
    }
}
