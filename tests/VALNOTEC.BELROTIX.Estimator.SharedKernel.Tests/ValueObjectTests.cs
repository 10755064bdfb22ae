/*
 * Checks shared-kernel value objects. Names are trimmed and compared by value, and a name in
 * parentheses is refused. Durations are bounded by a constraint, and months round up to whole
 * years. The domain logger drops a log equal by value to one it already holds.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Logger;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Tests
{
    public class ValueObjectTests
    {
        [Fact]
        public void Names_are_trimmed_and_compared_by_value()
        {
            var name = new StandardName("  Alpha ");

            Assert.Equal("Alpha", name.Value);
            Assert.True(name == new StandardName("Alpha"));
            Assert.False(name == new StandardName("Beta"));
        }

        [Fact]
        public void A_name_within_parentheses_is_refused()
        {
            Assert.Throws<ArgumentException>(() => new StandardName("(draft)"));
        }

        [Fact]
        public void A_duration_may_not_reach_past_its_constraint()
        {
            Assert.Throws<ArgumentException>(() => new Duration(10, 3, new DurationConstraint(12)));
        }

        [Fact]
        public void Months_become_whole_years_rounded_up()
        {
            // Worked: 25 months is two years and one month, which rounds up to three years.
            Assert.Equal(3, DurationValue.ToAnnual(25).Value);
        }

        [Fact]
        public void The_logger_keeps_one_of_logs_equal_by_value()
        {
            var logger = new DomainLogger();

            logger.Log(new NameLog("a"));
            logger.Log(new NameLog("a"));
            logger.Log(new NameLog("b"));

            // The two logs named a compare equal through their value attributes, so only a and b
            // are kept.
            Assert.Equal(2, logger.GetLogs<NameLog>().Length);
        }

        private sealed class NameLog : DomainLog<NameLog>
        {
            public NameLog(string name) => Name = name;

            public string Name { get; }

            /// <summary>
            /// The values yielded here are what these logs are compared on, so two logs with the
            /// same Name count as one.
            /// </summary>
            protected override System.Collections.Generic.IEnumerable<object> GetValueObjectAttributes()
            {
                yield return Name;
            }
        }
    }
}
