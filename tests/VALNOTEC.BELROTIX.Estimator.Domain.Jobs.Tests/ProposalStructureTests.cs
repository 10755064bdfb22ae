using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Jobs.Tests
{
    [Collection(EstimatorDatabase.Name)]
    public class ProposalStructureTests
    {
        private readonly DomainHost host;

        public ProposalStructureTests(DomainHost host) => this.host = host;

        [Fact]
        public async Task A_proposal_is_created_with_its_libraries_and_renamed()
        {
            var user = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(user);
            var name = new ProposalName(DomainHost.Unique("Renamed"), "2");

            await host.RunAsync(user, async (services, recorders) =>
            {
                var found = await DomainHost.FindProposalAsync(services, proposal);
                await services.GetService<IRenameProposalService>().RenameAsync(found, name);
                services.GetService<IProposalRepository>().Update(found);
                recorders.Add(found);
            });

            var read = await host.ReadAsync(user, services => DomainHost.FindProposalAsync(services, proposal));
            Assert.Equal(name, read.Name);
            Assert.Equal(new DateTime(2027, 1, 1), read.Period.StartDate);
            Assert.NotNull(await host.ReadAsync(user, services => services.GetService<ICurveLibraryRepository>().FindByProposalAsync(proposal)));
            var other = await host.CreateProposalAsync(user);
            await Assert.ThrowsAsync<DuplicatedProposalException>(() => host.RunAsync(user, async (services, recorders) =>
                await services.GetService<IRenameProposalService>().RenameAsync(await DomainHost.FindProposalAsync(services, other), name)));
        }

        [Fact]
        public async Task Breakdown_elements_are_created_in_a_batch_moved_renamed_and_given_tasks()
        {
            var user = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(user);
            Guid root = Guid.NewGuid(), sub = Guid.NewGuid(), other = Guid.NewGuid();

            var created = await host.RunAsync(user, async (services, recorders) =>
            {
                var result = await services.GetService<ICreateBatchProposalBreakdownStructuresService>().CreateBatchAsync(new[]
                {
                    new CreateInnerBatchPBSElementData { Id = root, Name = "1 Engineering" },
                    new CreateInnerBatchPBSElementData { Id = sub, Name = "1.1 Design", Parent = root.ToString() },
                    new CreateInnerBatchPBSElementData { Id = other, Name = "2 Test" },
                    new CreateInnerBatchPBSElementData { Id = Guid.NewGuid(), Name = "2 Test" }
                }, await DomainHost.FindProposalAsync(services, proposal));
                recorders.AddRange(result.Success.Select(s => s.Aggregate));
                return result;
            });
            Assert.Equal(3, created.Success.Count());
            Assert.Single(created.Failed);

            await host.RunAsync(user, async (services, recorders) =>
            {
                var repository = services.GetService<IProposalBreakdownStructureRepository>();
                var element = await repository.FindByAsync(new EntityId(sub));
                var target = await repository.FindByAsync(new EntityId(other));
                await services.GetService<IMoveProposalBreakdownStructureService>().MoveAsync(element, target);
                await services.GetService<IUpdateProposalBreakdownStructureService>().RenameAsync(element, new ElementName("2.1 Design"));
                await repository.UpdateAsync(element);
                recorders.Add(element);
            });
            var task = await host.CreateTaskAsync(user, proposal, new EntityId(sub), "2.1.1 Drawings");

            var moved = await host.ReadAsync(user, services => services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(new EntityId(sub)));
            Assert.Equal(new EntityId(other), moved.Parent);
            Assert.Equal("2.1 Design", moved.Name.Value);
            Assert.Equal(new EntityId(sub), (await host.ReadAsync(user, services => DomainHost.FindTaskAsync(services, task))).ProposalBreakdownStructure);
            await Assert.ThrowsAsync<InvalidOperationException>(() => host.RunAsync(user, async (services, recorders) =>
            {
                var repository = services.GetService<IProposalBreakdownStructureRepository>();
                await services.GetService<IMoveProposalBreakdownStructureService>().MoveAsync(
                    await repository.FindByAsync(new EntityId(other)), await repository.FindByAsync(new EntityId(sub)));
            }));

            var copied = await host.RunAsync(user, async (services, recorders) =>
            {
                var results = await services.GetService<IProposalBreakdownStructureRepository>().CopyAsync(user, new EntityId(other), EntityId.NextId(), null,
                    new PBSName("3 Test"), null, true, true, false, false, false);
                var found = await DomainHost.FindProposalAsync(services, proposal);
                recorders.Add(TemplateTests.Recorder(services.GetService<ICopyPBSService>().GenerateCopyDomainEvents(
                    await services.GetService<IUserRepository>().FindByIdAsync(user), found, found, results)));
                return results.Single(r => r.ResultType == CopyResultType.Task).NewId;
            });
            await host.EditTaskAsync(user, new EntityId(copied));
        }

        [Fact]
        public async Task Tasks_moved_to_another_breakdown_element_take_every_estimate_of_their_alias_along()
        {
            var user = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(user);
            EntityId source = await host.CreatePBSAsync(user, proposal), target = await host.CreatePBSAsync(user, proposal);
            var tasks = new[] { await host.CreateTaskAsync(user, proposal, source), await host.CreateTaskAsync(user, proposal, source) };
            await host.SyncLibrariesAsync(user, proposal);
            await host.RunAsync(user, async (services, recorders) =>
            {
                var pbs = await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(source);
                var alias = await services.GetService<ICreateResourceAliasService>().CreateAsync(EntityId.NextId(), new ResourceAliasAggregateInfo(await DomainHost.FindProposalAsync(services, proposal), pbs),
                    new StandardName("Engineer"), ResourceIdentity.Factory.Create((await services.GetService<IResourceLibraryRepository>().FindByProposalAsync(proposal)).GetResourceInfo(new StandardName("ENG")),
                        IndirectPoolInfo.Empty, RateBandInfo.Empty, null, null, AccountingCalendarInfo.Empty), ResourceAliasType.Direct);
                await services.GetService<IResourceAliasRepository>().CreateAsync(alias);
                recorders.Add(alias);
            });
            await host.RunAsync(user, async (services, recorders) =>
            {
                var pbs = await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(source);
                var alias = await services.GetService<IResourceAliasRepository>().FindByNameAsync(source, new StandardName("Engineer"));
                foreach (var task in tasks)
                {
                    var estimate = await services.GetService<ICreateResourceEstimateService>().CreateAsync(new ResourceEstimateAggregateInfo(pbs, await DomainHost.FindTaskAsync(services, task), alias, false), 600d);
                    await services.GetService<IResourceEstimateRepository>().CreateAsync(estimate);
                    recorders.Add(estimate);
                }
            });

            await host.RunAsync(user, async (services, recorders) =>
            {
                var moving = new[] { await DomainHost.FindTaskAsync(services, tasks[0]), await DomainHost.FindTaskAsync(services, tasks[1]) };
                var result = await services.GetService<IMoveMultipleElementsService>().MoveAsync(new MoveElementsInfo(await DomainHost.FindProposalAsync(services, proposal),
                    await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(target), moving, new ResourceAlias[0], new Travel[0]), (feature, permission) => true);
                recorders.AddRange(result.Success.Select(s => s.Aggregate));
            });

            var copy = await host.ReadAsync(user, services => services.GetService<IResourceAliasRepository>().FindByNameAsync(target, new StandardName("Engineer")));
            var estimates = await host.ReadAsync(user, services => services.GetService<IResourceEstimateRepository>().FindByTasksAsync(tasks));
            Assert.Equal(new[] { copy.Id, copy.Id }, estimates.Select(e => e.Alias));
        }

        [Fact]
        public async Task An_alias_takes_an_estimate_spread_over_its_task_a_second_alias_of_that_name_is_refused_and_the_proposal_and_its_template_are_deleted()
        {
            var user = await host.CreateUserAsync();
            await host.AssignTagsAsync(user, user, await host.CreateTagAsync(user));
            var proposal = await host.CreateProposalAsync(user);
            var pbs = await host.CreatePBSAsync(user, proposal);
            var task = await host.CreateTaskAsync(user, proposal, pbs);
            await host.CreateTaskAsync(user, proposal, await host.CreatePBSAsync(user, proposal, parent: pbs));
            await host.SyncLibrariesAsync(user, proposal);
            await host.RunAsync(user, async (services, recorders) =>
            {
                var fields = await services.GetService<IResourceFieldLibraryRepository>().FindByProposalAsync(proposal);
                await services.GetService<ISyncResourceFieldService>().Sync(fields, new[] { new ResourceFieldSyncDTO { Name = new StandardName("Region"), DataType = new StandardName("Text"),
                    Position = new Position(0), Values = { new ResourceFieldValueSyncDTO { Name = new SpecialFieldValueName("North"), Description = new StandardText("North") } } } });
                services.GetService<IResourceFieldLibraryRepository>().Update(fields);
                recorders.Add(fields);
            });

            // ENG in the region North.
            async System.Threading.Tasks.Task<ResourceAlias> CreateAliasAsync(IServiceProvider services, string name)
            {
                var region = (await services.GetService<IResourceFieldLibraryRepository>().FindByProposalAsync(proposal)).ResolveResourceFieldInfoBy(new StandardName("Region"), new SpecialFieldValueName("North"));
                var identity = ResourceIdentity.Factory.Create((await services.GetService<IResourceLibraryRepository>().FindByProposalAsync(proposal)).GetResourceInfo(new StandardName("ENG")),
                    IndirectPoolInfo.Empty, RateBandInfo.Empty, new[] { region }, null, AccountingCalendarInfo.Empty);
                return await services.GetService<ICreateResourceAliasService>().CreateAsync(EntityId.NextId(), new ResourceAliasAggregateInfo(await DomainHost.FindProposalAsync(services, proposal),
                    await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(pbs)), new StandardName(name), identity, ResourceAliasType.Direct);
            }

            await host.RunAsync(user, async (services, recorders) =>
            {
                foreach (var alias in new[] { await CreateAliasAsync(services, "Engineer"), await CreateAliasAsync(services, "Designer") })
                {
                    await services.GetService<IResourceAliasRepository>().CreateAsync(alias);
                    recorders.Add(alias);
                }
            });
            await host.RunAsync(user, async (services, recorders) =>
            {
                var alias = await services.GetService<IResourceAliasRepository>().FindByNameAsync(pbs, new StandardName("Engineer"));
                var estimate = await services.GetService<ICreateResourceEstimateService>().CreateAsync(new ResourceEstimateAggregateInfo(
                    await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(pbs), await DomainHost.FindTaskAsync(services, task), alias, false), 600d);
                await services.GetService<IResourceEstimateRepository>().CreateAsync(estimate);
                recorders.Add(estimate);
            });

            var spread = await host.ReadAsync(user, async services =>
            {
                var estimate = (await services.GetService<IResourceEstimateRepository>().FindByTaskAsync(task)).Single();
                var curves = await services.GetService<ICurveLibraryRepository>().FindByProposalAsync(proposal);
                var info = await services.GetService<ISpreadCalculationInfoService>().GetSpreadCalculationInfo(estimate);
                return new SpreadResourceService(new DefaultCurveWeightService(curves.GetSnapshot())).GetSpreadDistribution(info);
            });
            Assert.Equal(6, spread.Count);
            Assert.All(spread, v => Assert.Equal(100d, v.Value));
            await Assert.ThrowsAsync<ResourceAliasDuplicatedException>(() => host.RunAsync(user, (services, recorders) =>
                CreateAliasAsync(services, "Engineer")));

            var batched = EntityId.NextId();
            var batch = await host.RunAsync(user, async (services, recorders) =>
            {
                var result = await services.GetService<ICreateBatchResourceEstimateDurationService>().CreateBatchAsync(new[]
                {
                    new CreateInnerBatchResourceEstimateDurationData(batched, (await DomainHost.FindTaskAsync(services, task)).Name, new StandardName("Designer"),
                        300d, null, CurveType.System, SpreadMethod.Load, new DurationValue(4), new DurationOffset(1), false, null)
                }, proposal, user);
                recorders.AddRange(result.Success.Select(s => s.Aggregate));
                return result;
            });
            Assert.Empty(batch.Failed.Select(f => f.Exception));
            var stored = await host.ReadAsync(user, services => services.GetService<IResourceEstimateRepository>().FindByAsync(batched));
            Assert.Equal((6, 4, 1), (stored.Duration.Constraint.Value, stored.Duration.Value.Value, stored.Duration.Offset.Value));

            var template = EntityId.NextId();
            await host.RunAsync(user, async (services, recorders) =>
            {
                var results = await services.GetService<IProposalTemplateRepository>().CreateFromProposal(proposal, template, new TemplateName(DomainHost.Unique("Template")));
                var created = await services.GetService<IProposalTemplateRepository>().FindByAsync(template);
                recorders.Add(TemplateTests.Recorder(services.GetService<ICreateTemplateFromProposalService>().GenerateCreationDomainEvents(created, results)));
            });
            await host.RunAsync(user, async (services, recorders) =>
            {
                Assert.Single((await services.GetService<IDeleteMultipleProposalService>().DeleteAsync(new[] { proposal })).Success);
                Assert.Single((await services.GetService<IDeleteMultipleProposalTemplateService>().DeleteAsync(new[] { template })).Success);
            });
            Assert.False(await host.ReadAsync(user, async services => await services.GetService<IProposalRepository>().ExistsAsync(proposal)
                || await services.GetService<IProposalTemplateRepository>().ExistsAsync(template)));
        }
    }
}
