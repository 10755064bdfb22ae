using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Tests
{
    public class SpreadAndLockEditRuleTests
    {
        private static readonly Guid EvenCurve = Guid.NewGuid();
        private static readonly Guid FrontLoadedCurve = Guid.NewGuid();

        private static SpreadResourceService NewSpreadService()
        {
            var library = new CurveLibrarySnapshot();
            library.Curves.Add(new CurveSnapshot { Id = EvenCurve, Name = "EVEN", Type = CurveType.System, Weights = Enumerable.Repeat(1d / 12, 12).ToArray() });
            library.Curves.Add(new CurveSnapshot { Id = FrontLoadedCurve, Name = "FRONT", Type = CurveType.User, Weights = new[] { .5, .3, .2, 0, 0, 0, 0, 0, 0, 0, 0, 0 } });
            return new SpreadResourceService(new DefaultCurveWeightService(library));
        }

        private static SpreadCalculationInfo NewInfo(SpreadMethod method, Guid? curve, double amount, int periods, Timescale timescale, Period period = null)
        {
            var duration = new Duration(new DurationValue(periods), new DurationConstraint(periods));
            var spread = SpreadInfo.Factory.Create(curve.HasValue ? CurveInfo.Create(curve.Value) : CurveInfo.Empty, method, amount, duration);
            var estimate = ResourceEstimate.Factory.Create(EntityId.NextId(), EntityId.NextId(), EntityId.NextId(), EntityId.NextId(), false, spread);
            return new SpreadCalculationInfo(new ProposalResourceDecimalPrecision(2), estimate, 0, timescale, period, TimeUnit.Month);
        }

        [Fact]
        public void An_even_spread_shares_the_amount_and_the_last_month_takes_the_rest()
        {
            var values = NewSpreadService().GetSpreadDistribution(NewInfo(SpreadMethod.Even, EvenCurve, 100, 3, Timescale.Month));

            Assert.Equal(new[] { 0, 1, 2 }, values.Select(v => v.Position));
            Assert.Equal(33.33, values[0].Value, 2);
            Assert.Equal(100, values.Sum(v => v.Value), 6);
        }

        [Fact]
        public void An_even_spread_without_dates_lies_on_whole_years()
        {
            var values = NewSpreadService().GetSpreadDistribution(NewInfo(SpreadMethod.Even, EvenCurve, 100, 2, Timescale.Year));

            Assert.Equal(new[] { 50d, 50d }, values.Select(v => v.Value));
        }

        [Fact]
        public void A_repeating_spread_puts_the_whole_amount_in_every_dated_month()
        {
            var service = NewSpreadService();
            var info = NewInfo(SpreadMethod.Repeating, null, 10, 3, Timescale.Month,
                new Period(new DateTime(2021, 2, 1), new DateTime(2021, 4, 30), TimeUnit.Month));

            Assert.Equal(new[] { 10d, 10d, 10d }, service.GetSpreadDistribution(info).Select(v => v.Value));
            Assert.Equal(30, service.GetTotalSpreadAmount(info));
        }

        [Fact]
        public void A_loading_curve_spread_takes_each_months_weight_of_the_amount()
        {
            var service = NewSpreadService();
            var info = NewInfo(SpreadMethod.LoadingCurve, FrontLoadedCurve, 100, 4, Timescale.Month);

            Assert.Equal(new[] { 50d, 30d, 20d, 0d }, service.GetSpreadDistribution(info).Select(v => v.Value));
            Assert.Equal(100, service.GetTotalSpreadAmount(info), 6);
        }

        [Fact]
        public void Values_entered_per_period_are_not_spread()
        {
            var info = NewInfo(SpreadMethod.None, null, 0, 3, Timescale.Month);

            Assert.Throws<ArgumentOutOfRangeException>(() => NewSpreadService().GetSpreadDistribution(info));
        }

        [Fact]
        public void A_loading_spread_may_not_carry_a_curve()
        {
            var duration = new Duration(new DurationValue(3), new DurationConstraint(3));

            Assert.Throws<ArgumentException>(() => SpreadInfo.Factory.Create(CurveInfo.Create(EvenCurve), SpreadMethod.Load, 10, duration));
        }

        [Fact]
        public void A_flex_shifted_proposal_reports_its_previous_period()
        {
            var previous = new Period(new DateTime(2021, 1, 1), new DateTime(2021, 3, 31), TimeUnit.Month);
            var proposal = Proposal.Factory.CreateFrom(new ProposalSnapshot { Id = Guid.NewGuid(), Name = "P", Version = "1", Description = "P",
                Duration = 3, StartDate = previous.StartDate, EndDate = previous.EndDate, DateType = TimeUnit.Month });

            proposal.FlexShift(previous.Shift(2));

            var changed = Assert.IsType<ProposalManagement.Model.DomainEvents.ProposalPeriodChanged>(Assert.Single(proposal.GetEvents()));
            Assert.Equal(previous, changed.Previous);
        }

        [Fact]
        public void A_rental_car_with_month_and_week_quantities_counts_the_weeks_after_the_months()
        {
            var calculator = new TravelEstimateExpenseCostCalculator(
                new TravelRateTableSnapshot { DaysPerWeek = 7, DaysPerMonth = 30, EnableWeeklyRentalCarQuantity = true, EnableMonthlyRentalCarQuantity = true },
                new ProposalTravelInfoSnapshot { PeoplePerCar = 1 });
            calculator.Set(null, null, new TravelExpenseDefinitionSnapshot { Id = Guid.NewGuid(), Name = "Car", Type = TravelExpenseType.RentalCar }, 1, 40);

            var cost = calculator.GetCostInfo();

            Assert.Equal(new double?[] { 3, 1, 1 }, new double?[] { cost.Quantity, cost.Quantity2, cost.Quantity3 });
        }

        [Fact]
        public void A_resource_named_again_in_other_case_stays_in_the_library_on_sync()
        {
            var library = ResourceLibrary.Factory.Create(EntityId.NextId(), EntityId.NextId());
            library.Sync(new[] { NewResourceRow("ENG") });

            library.Sync(new[] { NewResourceRow("Eng") });

            Assert.False(library.HasConflictedResources);
            Assert.False(library.GetResourceInfo(new StandardName("ENG")).Conflicted);
        }

        [Fact]
        public void A_field_set_on_an_identity_leaves_the_earlier_identity_as_it_was()
        {
            var before = ResourceIdentity.Factory.Create(ResourceInfo.Empty, IndirectPoolInfo.Empty, RateBandInfo.Empty, null, null, AccountingCalendarInfo.Empty);
            var field = LocalResourceFieldInfo.Create(EntityId.NextId(), EntityId.NextId());

            before.UpdateLocalField(field, out var after);

            Assert.Null(before.GetLocalField(field.Definition));
            Assert.NotEqual(before, after);
        }

        [Fact]
        public async Task Aliases_locked_by_another_user_are_not_written_and_are_raised_together()
        {
            var ana = User.Factory.CreateExternal(EntityId.NextId(), new EmailAddress("ana@example.com"), new StandardName("Ana"),
                new UserExternalId("ana"), EntityId.NextId(), false);
            var ownLocked = NewAlias("Engineer");
            var otherLocked = NewAlias("Designer");
            var written = new List<ResourceAlias>();

            var locks = new LockInfoCollection(new ILockInfo[]
            {
                new LockInfo(ownLocked.Id, ownLocked.Id, LockAggregateType.Alias, ana.Name, new ZoneTimestamp(new ZoneInfo("UTC"))),
                new LockInfo(otherLocked.Id, otherLocked.Id, LockAggregateType.Alias, new StandardName("Bob"), new ZoneTimestamp(new ZoneInfo("UTC")))
            });
            var dispatcher = Fake<IDomainDispatcher>((name, args) => name == "get_Context"
                ? new DomainContext(EntityId.NextId(), ana, Fake<ITagProvider>((n, a) => null), new ZoneInfo("UTC"))
                : throw new NotSupportedException(name));
            var provider = new Provider(new Dictionary<Type, object>
            {
                [typeof(IDomainDispatcher)] = dispatcher,
                [typeof(ILockRepository)] = Fake<ILockRepository>((name, args) => Task.FromResult(locks)),
                [typeof(IUserRepository)] = Fake<IUserRepository>((name, args) => Task.FromResult(ana))
            });
            var store = Fake<IResourceAliasRepository>((name, args) =>
            {
                written.AddRange((IEnumerable<ResourceAlias>)args[0]);
                return Task.CompletedTask;
            });
            var manager = new ResourceAliasLockEditManager(provider, store);

            await ((IResourceAliasRepository)manager).UpdateBatchAsync(new[] { ownLocked, otherLocked });

            Assert.Equal(new[] { ownLocked }, written);
            var e = Assert.Throws<EditCollectionException>(() => manager.ExceptionHandler.ThrowIfAny());
            Assert.Equal(otherLocked.Id, Assert.Single(e.GetExceptions()).Id);
            Assert.Equal(new[] { ownLocked }, e.GetSucceededItems(new[] { ownLocked, otherLocked }));
            Assert.False(manager.ExceptionHandler.HasExceptions);
        }

        private static VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync.DirectRateElementSyncDTO NewResourceRow(string name) =>
            new VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync.DirectRateElementSyncDTO
            {
                Resource = new StandardName(name), Description = new StandardText(name), ResourceType = new StandardName("Labor"), RateType = new StandardName("Hourly")
            };

        private static ResourceAlias NewAlias(string name) =>
            ResourceAlias.Factory.Create(EntityId.NextId(), EntityId.NextId(), EntityId.NextId(), new StandardName(name),
                ResourceIdentity.Factory.Create(ResourceInfo.Empty, IndirectPoolInfo.Empty, RateBandInfo.Empty, null, null, AccountingCalendarInfo.Empty),
                ResourceAliasType.Direct);

        internal static T Fake<T>(Func<string, object[], object> answer)
        {
            var fake = DispatchProxy.Create<T, FakeProxy>();
            ((FakeProxy)(object)fake).Answer = answer;
            return fake;
        }

        public class FakeProxy : DispatchProxy
        {
            public Func<string, object[], object> Answer { get; set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args) => Answer(targetMethod.Name, args);
        }

        internal sealed class Provider : IServiceProvider
        {
            private readonly IDictionary<Type, object> services;

            public Provider(IDictionary<Type, object> services) => this.services = services;

            public object GetService(Type serviceType) => services.TryGetValue(serviceType, out var service) ? service : null;
        }
    }
}
