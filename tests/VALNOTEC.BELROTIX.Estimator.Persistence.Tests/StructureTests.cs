using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;
using Task = System.Threading.Tasks.Task;
using ModelTask = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.Tests
{
    [Collection("Database")]
    public sealed class StructureTests
    {
        private readonly DatabaseFixture database;

        public StructureTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// A proposal with a root element, a sub-element and a task under it.
        /// </summary>
        public static async Task<(Proposal Proposal, ProposalBreakdownStructure Root, ProposalBreakdownStructure Child, ModelTask Task)> CreateStructureAsync(
            DatabaseFixture database, string name)
        {
            var proposal = await ProposalTests.CreateProposalAsync(database, name);
            var root = ProposalBreakdownStructure.Factory.Create(new EntityId(Guid.NewGuid()), proposal.Id, new ElementName("1 " + name));
            var child = ProposalBreakdownStructure.Factory.CreateFrom(new ProposalBreakdownStructureSnapshot
            {
                Id = Guid.NewGuid(), Parent = root.Id.Value, Proposal = proposal.Id.Value, Name = "1.1 " + name, SupportsEstimates = true
            });
            var task = ModelTask.Factory.CreateFrom(new TaskSnapshot
            {
                Id = Guid.NewGuid(), Proposal = proposal.Id.Value, ProposalBreakdownStructure = child.Id.Value, Name = "T1 " + name,
                Description = "First task", Quantity = 1,
                Duration = new TaskSnapshot.DurationSnapshot { Constraint = 12, Offset = 0, Duration = 6 }
            });

            await database.InScopeAsync(async p =>
            {
                await p.GetRequiredService<IProposalBreakdownStructureRepository>().CreateBatchAsync(new[] { root, child });
                await p.GetRequiredService<ITaskRepository>().CreateAsync(task);
            });

            return (proposal, root, child, task);
        }

        [Fact]
        public async Task Breakdown_structure_and_tasks_with_their_content_are_saved_and_read_back()
        {
            var s = await CreateStructureAsync(database, "Delta");
            var sow = TaskSOW.Factory.Create(new EntityId(Guid.NewGuid()), s.Task.Id);
            var boe = PBSBOE.Factory.Create(new EntityId(Guid.NewGuid()), s.Child.Id);
            await database.InScopeAsync(async p =>
            {
                await p.GetRequiredService<ITaskSOWRepository>().CreateAsync(sow);
                await p.GetRequiredService<IPBSBOERepository>().CreateAsync(boe);
            });
            await database.InScopeAsync(async p =>
            {
                await p.GetRequiredService<ITaskSOWRepository>().UpdateAsync(new TaskSOWContent(sow.Id, new byte[] { 1, 2, 3 }));
                await p.GetRequiredService<IPBSBOERepository>().UpdateAsync(new PBSBOEContent(boe.Id, new byte[] { 4, 5 }));
            });

            var elements = await database.ReadAsync(p => p.GetRequiredService<IProposalBreakdownStructureRepository>().FindAllAsync(s.Proposal.Id));
            Assert.Equal(new[] { s.Root.Id, s.Child.Id }.OrderBy(i => i.Value), elements.Select(e => e.Id).OrderBy(i => i.Value));
            Assert.Equal(s.Root.Id, elements.Single(e => e.Id == s.Child.Id).Parent);

            var tasks = await database.ReadAsync(p => p.GetRequiredService<ITaskRepository>().FindAllByPBSAsync(s.Child.Id));
            Assert.Equal("T1 Delta", tasks.Single().Name.Value);

            var sowContent = await database.ReadAsync(async p =>
            {
                var repository = p.GetRequiredService<ITaskSOWRepository>();
                return await repository.LoadAsync(await repository.FindByTaskAsync(s.Task.Id.Value));
            });
            Assert.Equal(new byte[] { 1, 2, 3 }, sowContent.Content);

            var boeContent = await database.ReadAsync(async p =>
            {
                var repository = p.GetRequiredService<IPBSBOERepository>();
                return await repository.LoadAsync(await repository.FindByPBSAsync(s.Child.Id.Value));
            });
            Assert.Equal(new byte[] { 4, 5 }, boeContent.Content);
        }

        [Fact]
        public async Task Content_of_a_new_BOE_is_loaded_before_saving()
        {
            var s = await CreateStructureAsync(database, "Nu");

            var content = await database.ReadAsync(async p =>
            {
                var repository = p.GetRequiredService<IPBSBOERepository>();
                var boe = PBSBOE.Factory.Create(new EntityId(Guid.NewGuid()), s.Child.Id);
                await repository.CreateAsync(boe);
                await repository.UpdateAsync(new PBSBOEContent(boe.Id, new byte[] { 6, 7 }));
                return await repository.LoadAsync(await repository.FindByIdAsync(boe.Id.Value));
            });

            Assert.Equal(new byte[] { 6, 7 }, content.Content);
        }

        [Fact]
        public async Task Proposal_and_breakdown_structure_copies_take_their_elements_and_tasks()
        {
            var s = await CreateStructureAsync(database, "Mu");
            var copyId = new EntityId(Guid.NewGuid());
            var rootCopyId = new EntityId(Guid.NewGuid());

            var proposalCopy = await database.ReadAsync(p => p.GetRequiredService<IProposalRepository>()
                .Copy(database.UserId, s.Proposal.Id, copyId, new ProposalName("Mu", "2"), null));
            var elementCopy = await database.ReadAsync(p => p.GetRequiredService<IProposalBreakdownStructureRepository>()
                .CopyAsync(database.UserId, s.Root.Id, rootCopyId, null, new PBSName("2 Mu"), null, true, true, false, false, false));

            Assert.Equal(new[] { CopyResultType.Proposal, CopyResultType.PBS, CopyResultType.PBS, CopyResultType.Task },
                proposalCopy.Select(r => r.ResultType).OrderBy(t => t));
            Assert.Equal(copyId.Value, proposalCopy.Single(r => r.ResultType == CopyResultType.Proposal).NewId);
            Assert.Equal(2, (await database.ReadAsync(p => p.GetRequiredService<ITaskRepository>().FindAllAsync(s.Proposal.Id))).Count());

            var childCopy = elementCopy.Single(r => r.OldId == s.Child.Id.Value);
            Assert.Equal(rootCopyId.Value, childCopy.NewParentId);
            Assert.Equal(childCopy.NewId, elementCopy.Single(r => r.ResultType == CopyResultType.Task).NewParentId);
            var root = await database.ReadAsync(p => p.GetRequiredService<IProposalBreakdownStructureRepository>().FindByAsync(rootCopyId));
            Assert.Equal("2 Mu", root.Name.Value);
        }
    }
}
