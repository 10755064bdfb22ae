using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Jobs.Tests
{
    [Collection(EstimatorDatabase.Name)]
    public class TravelTests
    {
        private readonly DomainHost host;

        public TravelTests(DomainHost host) => this.host = host;

        [Fact]
        public async Task A_trip_to_a_destination_of_the_rate_table_takes_an_estimate_for_its_task()
        {
            var user = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(user);
            var pbs = await host.CreatePBSAsync(user, proposal);
            var task = await host.CreateTaskAsync(user, proposal, pbs);
            await host.SyncLibrariesAsync(user, proposal);

            // The destination and the travel rate table come in as a library sync brings them.
            await host.RunAsync(user, async (services, recorders) =>
            {
                var element = new TravelRateElementSyncDTO
                {
                    TravelName = new StandardName("Houston"), TravelDescription = new StandardText("Houston, TX"),
                    ResourceName = new StandardName("TRV"), Expenses = new TravelRateElementExpenseSyncDTO[0],
                    ResourceFields = new Dictionary<string, string>(), Comments = new Content("")
                };
                var expenses = services.GetService<ITravelExpenseLibraryRepository>();
                var expenseLibrary = services.GetService<ISyncTravelExpenseDefinitionService>().Sync(await expenses.FindByProposalAsync(proposal), new[]
                {
                    new TravelExpenseDefinitionSyncDTO { Name = new StandardName("Hotel"), Position = new Position(0), Type = TravelExpenseType.Hotel, DefaultQuantityFormula = TravelExpenseQtyFormula.PeopleDaysExceptLast }
                });
                expenses.Update(expenseLibrary);

                var destinations = services.GetService<IDestinationLibraryRepository>();
                var destinationLibrary = await destinations.FindByProposalAsync(proposal);
                destinationLibrary.Sync(new[] { element });
                destinations.Update(destinationLibrary);

                var resources = services.GetService<IResourceLibraryRepository>();
                var resourceLibrary = await resources.FindByProposalAsync(proposal);
                var fields = services.GetService<IResourceFieldLibraryRepository>();
                var fieldLibrary = await fields.FindByProposalAsync(proposal);
                fieldLibrary.Sync(new[]
                {
                    new ResourceFieldSyncDTO
                    {
                        Name = new StandardName("Region"), DataType = new StandardName("Text"), Position = new Position(0),
                        Values = { new ResourceFieldValueSyncDTO { Name = new SpecialFieldValueName("East"), Description = new StandardText("East") } }
                    }
                });
                fields.Update(fieldLibrary);
                var table = services.GetService<ISyncTravelRateTableService>().Sync(proposal, null,
                    new TravelRateTableSyncDTO
                    {
                        Name = new StandardName("TRT"), Description = new StandardText("Travel rates"),
                        DaysPerWeek = new DaysPerWeek(5), DaysPerMonth = new DaysPerMonth(30), Timescale = TimeUnit.None,
                        Elements = new List<TravelRateElementSyncDTO> { element }
                    },
                    destinationLibrary, resourceLibrary, fieldLibrary, expenseLibrary);
                services.GetService<ITravelRateTableRepository>().Create(table);
                resources.Update(resourceLibrary);

                recorders.Add(expenseLibrary);
                recorders.Add(fieldLibrary);
                recorders.Add(destinationLibrary);
                recorders.Add(table);
            });

            await host.RunAsync(user, async (services, recorders) =>
            {
                var destination = (await services.GetService<IDestinationLibraryRepository>().FindByProposalAsync(proposal)).GetDestinationBy(new StandardName("Houston"));
                var library = await services.GetService<IResourceLibraryRepository>().FindByProposalAsync(proposal);
                var identity = ResourceIdentity.Factory.Create(library.GetResourceInfo(new StandardName("ENG")), IndirectPoolInfo.Empty, RateBandInfo.Empty,
                    null, null, AccountingCalendarInfo.Empty);
                var travel = await services.GetService<ICreateTravelService>().CreateAsync(
                    new TravelAggregateInfo(await DomainHost.FindProposalAsync(services, proposal), await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(pbs)),
                    new CreateTravelInfo(new StandardName("Site visit"), destination.Id, identity, Enumerable.Empty<TravelExpense>()));
                await services.GetService<ITravelRepository>().CreateAsync(travel);
                recorders.Add(travel);
            });

            await host.RunAsync(user, async (services, recorders) =>
            {
                var travel = await services.GetService<ITravelRepository>().FindByNameAsync(pbs, new StandardName("Site visit"));
                var estimate = await services.GetService<ICreateTravelEstimateService>().CreateAsync(new TravelEstimateAggregateInfo(
                    await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(pbs), await DomainHost.FindTaskAsync(services, task), travel), 1200d, 3d, 2);
                await services.GetService<ITravelEstimateRepository>().CreateAsync(estimate);
                recorders.Add(estimate);
            });

            var read = Assert.Single(await host.ReadAsync(user, services => services.GetService<ITravelEstimateRepository>().FindByTaskAsync(task)));
            Assert.Equal(2, (short)read.People);
            Assert.Equal(3d, (double)read.Days);
            Assert.Equal(4d, Assert.Single(read.Expenses).Quantity);
            Assert.Equal("Site visit", (await host.ReadAsync(user, services => services.GetService<ITravelRepository>().FindByAsync(read.Travel))).Name.Value);

            // Days, people and amount change in one call; the hotel nights follow days and people.
            await host.RunAsync(user, async (services, recorders) =>
            {
                var estimate = await services.GetService<ITravelEstimateRepository>().FindByAsync(read.Id);
                await services.GetService<IUpdateTravelEstimateDaysService>().UpdateDaysAsync(estimate, 4.567, proposal);
                await services.GetService<IUpdateTravelEstimatePeopleService>().UpdatePeopleAsync(estimate, 3, proposal);
                await services.GetService<IUpdateTravelEstimateAmountService>().UpdateAmountAsync(estimate, 1500.4, proposal);
                await services.GetService<ITravelEstimateRepository>().UpdateAsync(estimate);
                recorders.Add(estimate);
            });

            var updated = await host.ReadAsync(user, services => services.GetService<ITravelEstimateRepository>().FindByAsync(read.Id));
            Assert.Equal(4.57, (double)updated.Days);
            Assert.Equal(3, (short)updated.People);
            Assert.Equal(1500d, updated.Amount);
            Assert.Equal(10.71, Assert.Single(updated.Expenses).Quantity, 6);

            // A resource field set on the trip is stored and the trip loads again with it.
            var region = (await host.ReadAsync(user, services => services.GetService<IResourceFieldLibraryRepository>().FindByProposalAsync(proposal))).GetResourceFieldBy(new StandardName("Region"));
            await host.RunAsync(user, async (services, recorders) =>
            {
                var travel = await services.GetService<ITravelRepository>().FindByAsync(read.Travel);
                await services.GetService<IUpdateTravelResourceFieldService>().UpdateAsync(travel, region.Id, region.GetValueBy(new SpecialFieldValueName("East")).Id);
                await services.GetService<ITravelRepository>().UpdateAsync(travel);
                recorders.Add(travel);
            });

            var trip = await host.ReadAsync(user, services => services.GetService<ITravelRepository>().FindByAsync(read.Travel));
            Assert.Equal(region.GetValueBy(new SpecialFieldValueName("East")).Id, trip.Identity.GetResourceFieldInfo(region.Id).Value);
        }
    }
}
