using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.Tests
{
    [Collection("Database")]
    public sealed class ResourceTests
    {
        private readonly DatabaseFixture database;

        public ResourceTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// The proposal's resource and destination libraries, one entry each.
        /// </summary>
        private async Task<(Guid Resource, Guid Destination)> CreateLibrariesAsync(EntityId proposal)
        {
            var resource = new ResourceSnapshot { Id = Guid.NewGuid(), Name = "ENG1", Description = "Engineer", Type = "Labor", Class = "Direct", InputType = "Hours" };
            var destination = new DestinationSnapshot { Id = Guid.NewGuid(), Name = "DAY", Description = "Dayton" };
            await database.InScopeAsync(p =>
            {
                p.GetRequiredService<IResourceLibraryRepository>().Create(ResourceLibrary.Factory.CreateFrom(new ResourceLibrarySnapshot
                {
                    Id = Guid.NewGuid(), ProposalId = proposal.Value, Resources = new List<ResourceSnapshot> { resource }
                }));
                p.GetRequiredService<IDestinationLibraryRepository>().Create(DestinationLibrary.Factory.CreateFrom(new DestinationLibrarySnapshot
                {
                    Id = Guid.NewGuid(), ProposalId = proposal.Value, Destinations = new List<DestinationSnapshot> { destination }
                }));
                return Task.CompletedTask;
            });
            return (resource.Id, destination.Id);
        }

        private static ResourceIdentitySnapshot Identity(Guid resource) => new ResourceIdentitySnapshot
        {
            Resource = new ResourceIdentitySnapshot.ResourceSnapshot { Id = resource, InputType = "Hours" },
            IndirectPool = new ResourceIdentitySnapshot.IndirectPoolSnapshot(),
            RateBand = new ResourceIdentitySnapshot.RateBandSnapshot(),
            AccountingCalendar = new ResourceIdentitySnapshot.AccountingCalendarSnapshot()
        };

        [Fact]
        public async Task Aliases_and_estimates_are_saved_and_read_back()
        {
            var s = await StructureTests.CreateStructureAsync(database, "Zeta");
            var library = await CreateLibrariesAsync(s.Proposal.Id);
            var alias = ResourceAlias.Factory.CreateFrom(new ResourceAliasSnapshot
            {
                Id = Guid.NewGuid(), Proposal = s.Proposal.Id.Value, ProposalBreakdownStructure = s.Child.Id.Value, Name = "Lead engineer",
                Type = ResourceAliasType.Direct, ResourceIdentity = Identity(library.Resource), Timestamp = DateTime.UtcNow
            });
            var estimate = ResourceEstimate.Factory.CreateFrom(new ResourceEstimateSnapshot
            {
                Id = Guid.NewGuid(), ProposalBreakdownStructure = s.Child.Id.Value, Task = s.Task.Id.Value, Alias = alias.Id.Value,
                Spread = new SpreadSnapshot
                {
                    Curve = new SpreadSnapshot.CurveSnapshot(), Method = SpreadMethod.None, Amount = 0,
                    Duration = new SpreadSnapshot.DurationSnapshot { Constraint = 6, Offset = 0, Duration = 6 }
                },
                DiscreteValues = new Dictionary<int, double> { [0] = 40, [1] = 80 }
            });

            await database.InScopeAsync(async p => await p.GetRequiredService<IResourceAliasRepository>().CreateAsync(alias));
            await database.InScopeAsync(async p => await p.GetRequiredService<IResourceEstimateRepository>().CreateAsync(estimate));

            var aliases = await database.ReadAsync(p => p.GetRequiredService<IResourceAliasRepository>().FindAllAsync(s.Proposal.Id));
            Assert.Equal("Lead engineer", aliases.Single().Name.Value);
            Assert.Equal(library.Resource, aliases.Single().Identity.Resource.Id.Value);

            var estimates = await database.ReadAsync(p => p.GetRequiredService<IResourceEstimateRepository>().FindByTaskAsync(s.Task.Id));
            Assert.Equal(new[] { 40d, 80d }, estimates.Single().GetDiscreteValues().OrderBy(v => v.Position).Select(v => v.Value));
            Assert.True(await database.ReadAsync(p => p.GetRequiredService<IResourceEstimateRepository>().HasDiscrete(s.Proposal.Id)));
            Assert.True(await database.ReadAsync(p => p.GetRequiredService<IResourceEstimateRepository>().ExistsAsync(s.Task.Id, alias.Id)));
        }

        [Fact]
        public async Task Trips_are_saved_and_read_back()
        {
            var s = await StructureTests.CreateStructureAsync(database, "Eta");
            var library = await CreateLibrariesAsync(s.Proposal.Id);
            var trip = Travel.Factory.CreateFrom(new TravelSnapshot
            {
                Id = Guid.NewGuid(), Proposal = s.Proposal.Id.Value, ProposalBreakdownStructure = s.Child.Id.Value, Name = "Site visit",
                Destination = new TravelSnapshot.DestinationSnapshot { Id = library.Destination }, Identity = Identity(library.Resource),
                Timestamp = DateTime.UtcNow
            });

            await database.InScopeAsync(async p => await p.GetRequiredService<ITravelRepository>().CreateAsync(trip));

            var read = await database.ReadAsync(p => p.GetRequiredService<ITravelRepository>().FindByNameAsync(s.Child.Id, new StandardName("Site visit")));
            Assert.Equal(trip.Id, read.Id);
            Assert.Equal(1, await database.ReadAsync(p => p.GetRequiredService<ITravelRepository>().GetTravelCountAsync(s.Child.Id)));
            var unused = new EntityId(Guid.NewGuid());
            Assert.Equal(new[] { unused }, await database.ReadAsync(p =>
                p.GetRequiredService<ITravelRepository>().GetUnusedDestinationIdsAsync(s.Proposal.Id, new[] { new EntityId(library.Destination), unused })));
        }

        [Fact]
        public async Task Trips_of_new_travel_estimates_are_resolved_for_every_task()
        {
            EntityId first = new EntityId(Guid.NewGuid()), second = new EntityId(Guid.NewGuid());
            EntityId firstTrip = new EntityId(Guid.NewGuid()), secondTrip = new EntityId(Guid.NewGuid());
            using (var scope = database.Provider.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<EstimatorDatabaseContext>();
                context.TravelEstimateSet.Add(new TravelEstimateData { Id = Guid.NewGuid(), TaskId = first.Value, TravelId = firstTrip.Value });
                context.TravelEstimateSet.Add(new TravelEstimateData { Id = Guid.NewGuid(), TaskId = second.Value, TravelId = secondTrip.Value });

                var related = await new TripResolver().ResolveAsync(context, first, second);

                Assert.Equal(firstTrip, related.GetLocksFrom(first).Single().Key);
                Assert.Equal(secondTrip, related.GetLocksFrom(second).Single().Key);
            }
        }

        [Fact]
        public async Task Destination_library_created_and_updated_in_one_scope_is_saved()
        {
            var proposal = await ProposalTests.CreateProposalAsync(database, "Xi");
            var snapshot = new DestinationLibrarySnapshot
            {
                Id = Guid.NewGuid(), ProposalId = proposal.Id.Value,
                Destinations = new List<DestinationSnapshot> { new DestinationSnapshot { Id = Guid.NewGuid(), Name = "DAY", Description = "Dayton" } }
            };
            await database.InScopeAsync(p =>
            {
                var repository = p.GetRequiredService<IDestinationLibraryRepository>();
                repository.Create(DestinationLibrary.Factory.CreateFrom(snapshot));
                snapshot.LastSync = new DateTime(2024, 1, 1);
                repository.Update(DestinationLibrary.Factory.CreateFrom(snapshot));
                return Task.CompletedTask;
            });

            var read = await database.ReadAsync(p => p.GetRequiredService<IDestinationLibraryRepository>().FindByProposalAsync(proposal.Id));
            Assert.Equal(new DateTime(2024, 1, 1), read.LastSync);
        }
    }
}
