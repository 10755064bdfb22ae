using System;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Tests
{
    public class PeriodTests
    {
        [Fact]
        public void A_period_may_not_start_after_its_end()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                new Period(new DateTime(2024, 3, 1), new DateTime(2024, 2, 1), TimeUnit.Month));
        }

        [Fact]
        public void A_monthly_period_covers_the_whole_months_it_touches()
        {
            var period = new Period(new DateTime(2024, 1, 15), new DateTime(2024, 3, 3), TimeUnit.Month);

            Assert.Equal(new DateTime(2024, 1, 1), period.StartDate);
            Assert.Equal(new DateTime(2024, 3, 31), period.EndDate);
            Assert.Equal(3, period.GetDuration().Value);
        }

        [Fact]
        public void The_delta_between_monthly_periods_counts_months()
        {
            var january = new Period(new DateTime(2024, 1, 1), new DateTime(2024, 6, 30), TimeUnit.Month);
            var april = new Period(new DateTime(2024, 4, 1), new DateTime(2024, 9, 30), TimeUnit.Month);

            Assert.Equal(3, (int)january.GetDelta(april));
        }

        [Fact]
        public void Periods_intersect_on_their_common_part_and_not_at_all_when_disjoint()
        {
            var first = new Period(new DateTime(2024, 1, 1), new DateTime(2024, 6, 30), TimeUnit.Month);
            var second = new Period(new DateTime(2024, 4, 1), new DateTime(2024, 9, 30), TimeUnit.Month);
            var later = new Period(new DateTime(2025, 1, 1), new DateTime(2025, 2, 28), TimeUnit.Month);

            var common = first.Intersect(second);

            Assert.Equal(new DateTime(2024, 4, 1), common.StartDate);
            Assert.Equal(new DateTime(2024, 6, 30), common.EndDate);
            Assert.Null(first.Intersect(later));
        }

        [Fact]
        public void Shifting_an_end_date_period_keeps_the_day_in_proportion_to_the_month()
        {
            var period = new Period(new DateTime(2024, 1, 31), new DateTime(2024, 1, 31), TimeUnit.MonthlyEndDate);

            var shifted = period.ShiftMonths(1);

            Assert.Equal(new DateTime(2024, 2, 29), shifted.StartDate);
        }

        [Fact]
        public void Shifting_a_mid_month_end_date_period_keeps_the_day_in_proportion_to_the_month()
        {
            var period = new Period(new DateTime(2024, 1, 15), new DateTime(2024, 1, 15), TimeUnit.MonthlyEndDate);

            Assert.Equal(new DateTime(2024, 2, 14), period.ShiftMonths(1).StartDate);
        }

        [Fact]
        public void Shifting_a_monthly_period_leaves_the_original_unchanged()
        {
            var period = new Period(new DateTime(2024, 1, 1), new DateTime(2024, 3, 31), TimeUnit.Month);

            var shifted = period.ShiftMonths(2);

            Assert.Equal(new DateTime(2024, 3, 1), shifted.StartDate);
            Assert.Equal(new DateTime(2024, 1, 1), period.StartDate);
        }

        [Fact]
        public void Converting_days_to_a_year_keeps_the_fiscal_shift()
        {
            var days = new TimePeriod(TimeUnit.Day, new DateTime(2023, 11, 1), new DateTime(2024, 2, 29));

            var years = days.ConvertTo(TimeUnit.Month).Shift(2).ConvertTo(TimeUnit.Year);

            Assert.Equal(4, days.ConvertTo(TimeUnit.Month).Duration);
            Assert.Equal(2024, years.Start.Value.Year);
            Assert.Equal(1, years.Duration);
        }
    }
}
