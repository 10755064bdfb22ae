using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using Xunit;

namespace VALNOTEC.ProPricer.Tests
{
    public class BusinessObjectRuleTests
    {
        [Fact]
        public void AutoShutdownTimeoutBelowItsRangeIsRefused()
        {
            // A user's auto shutdown timeout must lie between 15 and 7200 minutes.
            var property = User.AutoShutdownTimeoutProperty.GetDescriptor();
            var range = property.InternalGetRange((IComponentContext)null);

            var error = Assert.Throws<BOPropertyValueException>(() => property.EnsureInRange(null, 10, range));

            Assert.Equal(10, error.Value);
            property.EnsureInRange(null, 15, range);
        }

        [Fact]
        public void AutoNumberNextIsAboveACommittedValueThatPassedThePendingOne()
        {
            // A pending 4 and a counter reloaded as 6: the next number is 7, not a second 5 or 6.
            var number = new AutoNumber { Value = 3 };
            number.AddPending(null, 4);
            number.Value = 6;

            Assert.Equal(7, number.Next());
        }
    }
}
