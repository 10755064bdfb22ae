/*
 * Checks the full-proposal import. A proposal description, one breakdown element and one task
 * under it are handed to the import service in a single host call. Later reads confirm that the
 * proposal, its element and its task were saved. The root element is registered both in the shared
 * info and as the package's element, and the task refers to that same object.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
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
        public async Task A_full_proposal_is_imported_with_its_breakdown_and_tasks()
        {
            var user = await host.CreateUserAsync();
            var name = DomainHost.Unique("Imported");
            var shared = new ImportFullProposalSharedInfo();
            var root = PBSInfo.Factory.Create(Guid.NewGuid(), "1 Engineering", "Engineering", null, 1);
            shared.PBS.Add(root);
            // The package is built around the same root object that was added to shared.PBS, so
            // both refer to one element.
            var package = new ImportFullProposalPackage(root);
            package.Tasks.Add(Guid.NewGuid(), root, "1.1 Design", "Design", 1, 6, 0);
            var packages = new ImportFullProposalPackageCollection();
            packages.Add(package);

            // Runs under the created user, so the import happens in that user's context.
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
                // The import result carries its own recorder, which is added so that recorder's
                // events are handled with this call's save.
                recorders.Add(imported.Recorder);
                return imported;
            });

            // Exactly one package must have succeeded.
            Assert.Single(result.Succeeded);
            // The result gives the new proposal's id as a raw value, which is wrapped into an
            // EntityId for the repositories.
            var proposal = new EntityId(result.ProposalId);
            // Elements and tasks are read in one scope and returned together as a tuple.
            var (elements, tasks) = await host.ReadAsync(user, async services =>
                (await services.GetService<IProposalBreakdownStructureRepository>().FindAllAsync(proposal), await services.GetService<ITaskRepository>().FindAllAsync(proposal)));
            Assert.Equal("1 Engineering", Assert.Single(elements).Name.Value);
            Assert.Equal("1.1 Design", Assert.Single(tasks).Name.Value);
            // The Name part of the saved ProposalName must equal the unique name passed to the
            // import.
            Assert.Equal(name, (await host.ReadAsync(user, services => DomainHost.FindProposalAsync(services, proposal))).Name.Name);
        }
    }
}
