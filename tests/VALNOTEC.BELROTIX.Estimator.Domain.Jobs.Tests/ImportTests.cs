using System;
using System.Linq;
using System.Text;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Jobs.Tests
{
    [Collection(EstimatorDatabase.Name)]
    public class ImportTests
    {
        private readonly DomainHost host;

        public ImportTests(DomainHost host) => this.host = host;

        [Fact]
        public async Task A_tagged_full_proposal_is_imported_with_its_breakdown_and_tasks_its_parent_element_takes_a_BOE_and_a_package_is_imported_into_it()
        {
            var user = await host.CreateUserAsync();
            await host.AssignTagsAsync(user, user, await host.CreateTagAsync(user));
            var name = DomainHost.Unique("Imported");
            var shared = new ImportFullProposalSharedInfo();
            var root = PBSInfo.Factory.Create(Guid.NewGuid(), "1 Survey", "Survey", null, 1);
            var element = PBSInfo.Factory.Create(Guid.NewGuid(), "1.1 Field work", "Field work", root.Id, 2);
            shared.PBS.Add(root);
            shared.PBS.Add(element);
            var package = new ImportFullProposalPackage(element);
            package.Tasks.Add(Guid.NewGuid(), element, "1.1.1 Design", "Design", 1, 6, 0);
            var packages = new ImportFullProposalPackageCollection();
            packages.Add(package);

            var result = await host.RunAsync(user, async (services, recorders) =>
            {
                var imported = await services.GetService<IImportFullProposalService>().ImportAsync(
                    new ProposalInfoPackage
                    {
                        ProposalInfo = ProposalInfo.Factory.Create(Guid.NewGuid(), name, "1", "Imported", 12,
                            new DateTime(2027, 1, 1), new DateTime(2027, 12, 31), new DateTime(2027, 12, 31), false, 4, 1, 0, 3),
                        ProposalDefaults = ProposalDefaultsInfo.Factory.Create(Guid.NewGuid(), "TASK ID", "Alphabetic", "Task", "Alphabetic", "WBS", "Cost", 160, 20, 2, 2),
                        ProposalGeneralInfo = ProposalGeneral.Factory.Create(Guid.NewGuid(), "Manager", "P-1", "RFQ-1", "Unit", null, "None", null, null,
                            ProposalReportSettingsInfo.Factory.Create("", new[] { "", "", "", "" })),
                        ProposalTravelInfo = ProposalTravel.Factory.Create(Guid.NewGuid(), 2, "Zero", 0.75, 0.75, 0.75)
                    },
                    new IntegrationInfo { DataServer = "PP9", Curves = new CurveSyncDTO[0] },
                    packages, shared, false);
                recorders.Add(imported.Recorder);
                return imported;
            });

            Assert.Single(result.Succeeded);
            var proposal = new EntityId(result.ProposalId);
            var (elements, tasks) = await host.ReadAsync(user, async services =>
                (await services.GetService<IProposalBreakdownStructureRepository>().FindAllAsync(proposal), await services.GetService<ITaskRepository>().FindAllAsync(proposal)));
            Assert.Equal(new[] { "1 Survey", "1.1 Field work" }, elements.Select(e => e.Name.Value).OrderBy(n => n));
            Assert.Equal("1.1.1 Design", Assert.Single(tasks).Name.Value);
            Assert.Equal(name, (await host.ReadAsync(user, services => DomainHost.FindProposalAsync(services, proposal))).Name.Name);

            await host.RunAsync(user, (services, recorders) => services.GetService<ICreateBatchPBSBOEService>().CreateBatchAsync(new[]
            {
                new CreateInnerBatchPBSBOEData(EntityId.NextId(), new EntityId(root.Id), null, CreateInnerBatchPBSBOEData.DuplicateOption.Append, Encoding.UTF8.GetBytes("Two crews."))
            }));
            Assert.Equal("Two crews.", await host.ReadAsync(user, async services =>
            {
                var boes = services.GetService<IPBSBOERepository>();
                return Encoding.UTF8.GetString((await boes.LoadAsync(await boes.FindByPBSAsync(root.Id))).Content);
            }));

            await host.SyncLibrariesAsync(user, proposal);
            var sharedInfo = new SharedInfo();
            var target = PBSInfo.Factory.Create(element.Id, "1.1 Field work", "Field work", null, 1);
            sharedInfo.PBS.Add(target);
            sharedInfo.Resources.Add(Guid.NewGuid(), "ENG", "Engineer", "Labor", null, "Hours");
            var added = new Package(target);
            added.Tasks.Add(Guid.NewGuid(), target, "1.1.2 Test", "Test", 0, 4, 0);
            added.Alias.Add(Guid.NewGuid(), target, sharedInfo.Resources.GetResources().Single(), null, null, null, null, null, null, 0);
            added.Estimates.Add(Guid.NewGuid(), target, added.Tasks.Single(), added.Alias.Single(), new EstimateDistributionInfo { Method = "Load", Amount = 80, Duration = 4 }, false, null);
            var addedPackages = new PackageCollection();
            addedPackages.Add(added);

            Assert.Single((await host.RunAsync(user, async (services, recorders) =>
            {
                var imported = await services.GetService<IImportService>().ImportAsync(addedPackages, sharedInfo, proposal);
                recorders.Add(imported.Recorder);
                return imported;
            })).Succeeded);
            var (task, estimates) = await host.ReadAsync(user, async services =>
            {
                var found = await services.GetService<ITaskRepository>().FindByNameAsync(proposal, new StandardName("1.1.2 Test"));
                return (found, await services.GetService<IResourceEstimateRepository>().FindByTaskAsync(found.Id));
            });
            Assert.Equal(new EntityId(element.Id), task.ProposalBreakdownStructure);
            Assert.Equal(80d, Assert.Single(estimates).Amount);
        }
    }
}
