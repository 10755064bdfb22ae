using System;
using System.Linq;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using Xunit;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Tests
{
    /// <summary>
    /// The rates the rate table element services return, read from rate tables held by a data server session in
    /// memory.
    /// </summary>
    public class RateTableTests
    {
        private static readonly EntityId Library = DataConstants.GlobalLibraryId;

        private readonly InMemoryDataServer server = new InMemoryDataServer();
        private readonly EntityId roleId;
        private readonly EntityId userId;
        private readonly EntityId currencyId;
        private readonly EntityId burdenRateTableId;
        private readonly EntityId burdenPoolId;

        public RateTableTests()
        {
            roleId = server.Add<Role>(Library, new RoleData { Name = "Estimators" });
            userId = server.Add<User>(Library, new UserData { Name = "estimator", RoleId = roleId });
            currencyId = server.Add<Currency>(Library, new CurrencyData { Name = "USD", Symbol = "$", Decimals = 2, Type = CurrencyType.System, Enabled = true });
            server.Add<Library>(Library, default(EntityId), new LibraryData { CurrencyId = currencyId });

            var algorithmId = server.Add<Algorithm>(Library, new AlgorithmData
            {
                Name = "Standard",
                BurdenCostElements = new DataContainer<AlgorithmData.BurdenCostElement>(new[]
                {
                    new AlgorithmData.BurdenCostElement { Code = "DL", Name = "Direct Labor", Type = BurdenCostElementType.Regular },
                    new AlgorithmData.BurdenCostElement { Code = "OH", Name = "Overhead", Type = BurdenCostElementType.Regular },
                    new AlgorithmData.BurdenCostElement { Code = "TP", Name = "Total Price", Type = BurdenCostElementType.Price },
                }),
                TotalPricePosition = 2,
            });
            burdenPoolId = server.Add<BurdenPool>(Library, new BurdenPoolData { Name = "Engineering" });
            burdenRateTableId = server.Add<BurdenRateTable>(Library, new BurdenRateTableData { Name = "Burden 2024", AlgorithmId = algorithmId, Timescale = TimeUnit.Year });
        }

        [Fact]
        public void DirectRateTableElementHasItsDefaultRateAndRatesByPeriod()
        {
            var resourceId = server.Add<Resource>(Library, new ResourceData { Name = "Engineer", Type = ResourceType.Labor });
            var tableId = server.Add<DirectRateTable>(Library, new DirectRateTableData { Name = "Labor 2024", BurdenRateTableId = burdenRateTableId });
            server.Add<DirectRateTableElement>(tableId, new DirectRateTableElementData
            {
                ResourceId = resourceId,
                BurdenPoolId = burdenPoolId,
                RateType = RateType.Hours,
                Rates = new StandardRateDefinitionData
                {
                    DefaultRate = 50,
                    DiscreteRates = new DataContainer<DiscreteRateData>(new[] { new DiscreteRateData(new DateTime(2024, 1, 1), 55) }),
                },
            });

            var items = new DirectRateTableElementService(server.OpenWorkspace(userId)).GetDirectRateTableElements("labor 2024", true);

            var item = Assert.Single(items);
            Assert.Equal("Engineer", item.ResourceName);
            Assert.Equal("Engineering", item.IndirectPoolName);
            Assert.Equal(50, item.RateInfo.DefaultRate);
            Assert.Equal(55, item.RateInfo.Rates[new DateTime(2024, 1, 1)].Rate);
        }

        [Fact]
        public void BandRateTableElementHasItsDefaultRateAndRatesByPeriod()
        {
            var rateBandId = server.Add<RateBand>(Library, new RateBandData { Name = "Senior" });
            var tableId = server.Add<BandRateTable>(Library, new BandRateTableData { Name = "Bands 2024" });
            server.Add<BandRateTableElement>(tableId, new BandRateTableElementData
            {
                Type = BandRateTableElementType.Direct,
                RateBandId = rateBandId,
                RateType = RateType.Hours,
                DirectRates = new StandardRateDefinitionData
                {
                    DefaultRate = 70,
                    DiscreteRates = new DataContainer<DiscreteRateData>(new[] { new DiscreteRateData(new DateTime(2024, 7, 1), 75) }),
                },
            });

            var items = new RateBandTableElementService(server.OpenWorkspace(userId)).GetRateBandTableElements("Bands 2024", true);

            var item = Assert.Single(items);
            Assert.Equal("Senior", item.RateBandName);
            Assert.Equal(70, item.RateInfo.DefaultRate);
            Assert.Equal(75, item.RateInfo.Rates[new DateTime(2024, 7, 1)].Rate);
        }

        [Fact]
        public void TravelRateTableElementHasTheRatesOfEachExpenseThatTheExpenseAndTheTableHave()
        {
            var carId = SystemTravelExpenses.Item(TravelExpenseType.RentalCar).Id;
            var travelId = server.Add<Travel>(Library, new TravelData { Name = "Site visit" });
            var tableId = server.Add<TravelRateTable>(Library, new TravelRateTableData { Name = "Travel 2024", Timescale = TimeUnit.Month, EnableWeeklyRentalCarRate = true, DaysPerWeek = 5 });
            server.Add<TravelRateTableElement>(tableId, new TravelRateTableElementData
            {
                TravelId = travelId,
                Expenses = new DataContainer<TravelRateTableElementData.Expense>(new[]
                {
                    new TravelRateTableElementData.Expense { ExpenseId = carId, Rate = 60, Rate2 = 250 },
                }),
                DiscreteRates = new DataContainer<CoreTravelRateData.DiscreteRate>(new[]
                {
                    new CoreTravelRateData.DiscreteRate { Key = new CoreTravelRateData.RateKey(carId, TravelRateType.Rate2), Data = new DiscreteRateData(new DateTime(2024, 6, 1), 275) },
                }),
            });

            var expenses = new TravelRateTableElementService(server.OpenWorkspace(userId)).GetTravelRateTableElements("Travel 2024").Single().Expenses;

            var car = expenses[SystemTravelExpenses.IndexOf(TravelExpenseType.RentalCar)];
            Assert.Equal(60, car.RateInfo.DefaultRate);
            Assert.Equal(250, car.RateInfo2.DefaultRate);
            Assert.Equal(275, car.RateInfo2.Rates[new DateTime(2024, 6, 1)].Rate);
            Assert.Null(car.RateInfo3.DefaultRate);
            var airfare = expenses[SystemTravelExpenses.IndexOf(TravelExpenseType.Airfare)];
            Assert.Equal(0, airfare.RateInfo.DefaultRate);
            Assert.Null(airfare.RateInfo2.DefaultRate);
            Assert.Empty(airfare.RateInfo2.Rates);
        }

        [Fact]
        public void ClearingCurrentOnAnotherExchangeRateTableKeepsTheCurrentTable()
        {
            server.Add<RolePermissionInfo>(roleId, default(EntityId), new PermissionInfoData
            {
                BaseSet = new DataContainer<BasePermissionData>(new[] { new BasePermissionData { ItemId = SecurityItemId.ExchangeRateTable, Permissions = BasePermissionSet.ItemAccess | BasePermissionSet.ItemEdit } }),
                EntitySet = new DataContainer<EntityPermissionData>(0),
            });
            server.Add<ExchangeRateTable>(Library, new ExchangeRateTableData { Name = "Exchange 2024", BaseCurrencyId = currencyId });
            server.Add<ExchangeRateTable>(Library, new ExchangeRateTableData { Name = "Exchange 2025", BaseCurrencyId = currencyId });
            var tables = server.OpenWorkspace(userId).GlobalLibrary.ExchangeRateTables;
            var current = tables.Items().First();

            current.IsCurrent = true;
            tables.Items().Last().IsCurrent = false;

            Assert.Same(current, tables.Current);
        }

        [Fact]
        public void BurdenRateTableElementHasTheRatesOfEachRegularCostElementByYear()
        {
            server.Add<BurdenRateTableElement>(burdenRateTableId, new BurdenRateTableElementData
            {
                BurdenPoolId = burdenPoolId,
                Rates = new DataContainer<BurdenRateTableElementData.Rate>(new[]
                {
                    new BurdenRateTableElementData.Rate { Period = new DateTime(2024, 1, 1), Position = 1, Value = 0.25 },
                    new BurdenRateTableElementData.Rate { Period = new DateTime(2025, 1, 1), Position = 1, Value = 0.3 },
                }),
            });

            var items = new BurdenRateTableElementService(server.OpenWorkspace(userId)).GetBurdenRateTableElements("Burden 2024", true);

            var item = Assert.Single(items);
            Assert.Equal("Engineering", item.BurdenPoolName);
            Assert.Equal(new[] { "Direct Labor", "Overhead" }, item.BurdenRateInfo.Select(info => info.BurdenCostElementName));
            Assert.Empty(item.BurdenRateInfo[0].Rates);
            Assert.Equal(0.25, item.BurdenRateInfo[1].Rates[new DateTime(2024, 1, 1)].Rate);
            Assert.Equal(0.3, item.BurdenRateInfo[1].Rates[new DateTime(2025, 1, 1)].Rate);
        }
    }
}
