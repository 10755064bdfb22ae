using System;
using System.Globalization;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using Xunit;

namespace VALNOTEC.ProPricer.Tests
{
    public class TimescaleTests
    {
        [Fact]
        public void FiscalYearTimescaleNamesTheYearByItsLastMonth()
        {
            // A fiscal year running October to September is named after the year it ends in.
            var timescale = new TimescaleInfo(PeriodUnit.FiscalYear, 10, FiscalYearDefinition.LastMonth);
            var period = new TimePeriod(TimeUnit.Month, TimeFrame.FromMonth(2023, 10), TimeFrame.FromMonth(2024, 9));

            TimePeriod result = timescale.Convert(period);

            Assert.Equal(TimeFrame.FromYear(2024), result.Start);
            Assert.Equal(TimeFrame.FromYear(2024), result.End);
        }

        [Fact]
        public void ShiftingADayByMonthsKeepsItsPlaceInTheMonth()
        {
            // The last day of January moves to the last day of a leap February.
            TimeFrame shifted = TimeFrame.FromDay(2024, 1, 31).ShiftMonths(1);

            Assert.Equal(TimeFrame.FromDay(2024, 2, 29), shifted);
        }

        [Fact]
        public void ShiftingAMidMonthDayByMonthsKeepsItsPlaceInTheMonth()
        {
            TimeFrame shifted = TimeFrame.FromDay(2024, 1, 15).ShiftMonths(1);

            Assert.Equal(TimeFrame.FromDay(2024, 2, 14), shifted);
        }

        [Fact]
        public void AFormattedQuarterParsesBackToItsFirstDay()
        {
            string text = PPDate.Format(new DateTime(2021, 8, 1), TimeUnit.Quarter, CultureInfo.InvariantCulture);

            Assert.Equal(new DateTime(2021, 7, 1), PPDate.Parse(text, TimeUnit.Quarter, CultureInfo.InvariantCulture));
        }
    }
}
