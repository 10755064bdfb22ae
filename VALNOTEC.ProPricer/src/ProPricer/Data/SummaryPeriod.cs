using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Data
{
    public partial struct SummaryPeriod
    {
        /// <summary>
        /// Summarizes a timescaled period: the months it stands for (undoing the fiscal offset),
        /// within the proposal period and in its unit, are grouped into detail periods of the
        /// given unit. The detail periods start monthOfYear months into the calendar year, and
        /// before the cost base date every frame counts for the detail period of that date. A
        /// period wholly outside the proposal period is undefined.
        /// </summary>
        public SummaryPeriod(TimeFrame period, int fiscalOffset, TimePeriod proposalPeriod, TimeUnit detailUnit, TimeFrame? costBaseDate = null, int monthOfYear = 0)
        {
            this = new SummaryPeriod();
            this.period = period;
            this.detailUnit = detailUnit;
            this.monthOfYear = monthOfYear;
            this.breakDate = costBaseDate;
            var frames = new TimePeriod(period, 1).ConvertTo(TimeUnit.Month).ShiftMonths(-fiscalOffset)
                .ConvertTo(proposalPeriod.Unit).Intersect(proposalPeriod);
            if (frames.IsDefined)
            {
                this.start = frames.Start.Value;
                this.length = frames.Duration;
            }
        }

        private int monthOfYear;

        /// <summary>
        /// Each detail period with the number of frames of this period it holds, in order.
        /// </summary>
        private IEnumerable<KeyValuePair<TimeFrame, int>> GetDetailPeriods()
        {
            var unit = start.Unit;
            TimeFrame? first = breakDate.HasValue ? new TimePeriod(breakDate.Value, 1).ConvertTo(unit).Start : null;
            var current = default(TimeFrame);
            var count = 0;
            for (int i = 0; i < length; i++)
            {
                var frame = start + i;
                if (first.HasValue && frame < first.Value)
                    frame = first.Value;
                var detail = new TimePeriod(frame, 1).ShiftMonths(monthOfYear).ConvertTo(detailUnit).Start.Value;
                if (count > 0 && detail != current)
                {
                    yield return new KeyValuePair<TimeFrame, int>(current, count);
                    count = 0;
                }
                current = detail;
                count++;
            }
            if (count > 0)
                yield return new KeyValuePair<TimeFrame, int>(current, count);
        }
    }
}
