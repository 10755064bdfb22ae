using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using Xunit;

namespace VALNOTEC.ProPricer.Tests
{
    public class RateEscalationTests
    {
        [Fact]
        public void RateForADateComesFromTheLatestEscalationStartedBeforeIt()
        {
            // 100 from 01/2024 rising 6% a year; from 01/2026 a new escalation carries on the earlier rate.
            var first = new Escalation(TimeFrame.FromMonth(2024, 1), 100, 12, 0.06);
            var second = new Escalation(TimeFrame.FromMonth(2026, 1), null, 12, 0.06);
            var table = new IRateEscalationCore[] { first, second };

            Assert.True(RateEscalationCalcHelper.FindDefiningEscalation(table, TimeFrame.FromMonth(2025, 3), null, out var source, out var offset));
            Assert.Same(first, source);
            Assert.Equal(106.0, source.CalculateRate(offset, table), 9);

            Assert.True(RateEscalationCalcHelper.FindDefiningEscalation(table, TimeFrame.FromMonth(2026, 6), null, out source, out offset));
            Assert.Same(second, source);
            Assert.Equal(112.36, source.CalculateRate(offset, table), 9);
        }

        [Fact]
        public void AnOverrideEscalationFindsItsBaseDateByItsId()
        {
            // Binding by id, as the generic property access does, reaches the required base date.
            var property = BODescriptor.GetDescriptor<RateEscalationOverride>().GetPropertyDescriptor(PropertyIds.BaseDate);

            Assert.Same(RateEscalationOverride.BaseDateProperty.GetDescriptor(), property);
        }

        private sealed class Escalation : IRateEscalationCore
        {
            public Escalation(TimeFrame baseDate, double? baseRate, int step, double factor)
            {
                BaseDate = baseDate;
                BaseRate = baseRate;
                Step = step;
                Factor = factor;
            }

            public TimeFrame? BaseDate { get; }
            public int Extend { get { return 0; } }
            public double? BaseRate { get; }
            public int Step { get; }
            public double Factor { get; }
            public IRateProvider Provider { get { return null; } }
        }
    }
}
