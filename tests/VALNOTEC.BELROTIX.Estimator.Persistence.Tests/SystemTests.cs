using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.Tests
{
    [Collection("Database")]
    public sealed class SystemTests
    {
        private readonly DatabaseFixture database;

        public SystemTests(DatabaseFixture database)
        {
            this.database = database;
        }

        [Fact]
        public async Task Users_and_roles_are_read_back()
        {
            var user = await database.ReadAsync(p => p.GetRequiredService<IUserRepository>().FindByEmailAsync(new EmailAddress("estimator@example.com")));
            var role = await database.ReadAsync(p => p.GetRequiredService<ISecurityRoleRepository>().FindByAsync(user.SecurityRoleId));

            Assert.Equal(database.UserId, user.Id);
            Assert.Equal("Estimators", role.Name.Value);
            Assert.False(await database.ReadAsync(p => p.GetRequiredService<ISecurityRoleRepository>().CanDeleteAsync(role)));
        }

        /// <summary>
        /// The taggable components of a proposal, element and task, the task tagged with a new
        /// tag that the test user carries.
        /// </summary>
        private async Task<AccessTag> TagTaskAsync(EntityId proposal, EntityId pbs, EntityId task, string name)
        {
            var tag = AccessTag.Factory.Create(new EntityId(Guid.NewGuid()), new StandardName(name + " team"), new StandardText(name));
            var proposalComponent = TaggableComponent.Factory.CreateProposal(new EntityId(Guid.NewGuid()), proposal, Enumerable.Empty<TagInfo>());
            var pbsComponent = TaggableComponent.Factory.CreatePBS(new EntityId(Guid.NewGuid()), pbs, proposalComponent.Id, proposalComponent.Id);
            var taskComponent = TaggableComponent.Factory.CreateTask(new EntityId(Guid.NewGuid()), task, pbsComponent.Id, proposalComponent.Id, new[] { new TagInfo(tag.Id) });
            await database.InScopeAsync(async p =>
            {
                p.GetRequiredService<IAccessTagRepository>().Create(tag);
                p.GetRequiredService<ITaggableComponentRepository>().CreateBatch(new[] { proposalComponent, pbsComponent, taskComponent });
                var user = await p.GetRequiredService<ITaggableUserRepository>().FindBySourceAsync(database.UserId);
                user.Add(tag.Id);
                p.GetRequiredService<ITaggableUserRepository>().Update(user);
            });
            return tag;
        }

        [Fact]
        public async Task Access_tags_on_components_are_saved_and_a_task_lock_is_taken()
        {
            var s = await StructureTests.CreateStructureAsync(database, "Theta");
            var tag = await TagTaskAsync(s.Proposal.Id, s.Child.Id, s.Task.Id, "Theta");

            var tags = await database.ReadAsync(p => p.GetRequiredService<ITaggableComponentRepository>().ResolveTasksTagsAsync(new[] { s.Task.Id }));
            Assert.Equal(tag.Id, tags.Single().Value.Single().Tag);

            var @lock = EntityLock.Factory.Load(new EntityLockSnapshot
            {
                Id = Guid.NewGuid(), Proposal = s.Proposal.Id.Value, Source = s.Task.Id.Value, SourceType = LockAggregateType.Task,
                User = database.UserId.Value, UserName = "Estimator", LockedIn = new ZoneTimestamp(new ZoneInfo("UTC")),
                Locks = new[] { new LockObjectSnapshot { Source = s.Task.Id.Value, Type = LockAggregateType.Task } }
            });
            await database.InScopeAsync(async p => await p.GetRequiredService<ILockRepository>().CreateAsync(@lock));

            var read = await database.ReadAsync(p => p.GetRequiredService<ILockRepository>().FindByRootAsync(s.Task.Id, LockAggregateType.Task));
            Assert.Equal(@lock.Id, read.Id);
            var info = await database.ReadAsync(p => p.GetRequiredService<ILockRepository>().ResolveLockInfoCollectionAsync(LockAggregateType.Task, s.Task.Id));
            Assert.Equal("Estimator", info.GetInfo(s.Task.Id).UserName);
        }

        [Fact]
        public async Task A_task_locked_by_another_user_is_not_updated()
        {
            var s = await StructureTests.CreateStructureAsync(database, "Nu");
            var @lock = EntityLock.Factory.Load(new EntityLockSnapshot
            {
                Id = Guid.NewGuid(), Proposal = s.Proposal.Id.Value, Source = s.Task.Id.Value, SourceType = LockAggregateType.Task,
                User = database.UserId.Value, UserName = "Estimator", LockedIn = new ZoneTimestamp(new ZoneInfo("UTC")),
                Locks = new[] { new LockObjectSnapshot { Source = s.Task.Id.Value, Type = LockAggregateType.Task } }
            });
            await TagTaskAsync(s.Proposal.Id, s.Child.Id, s.Task.Id, "Nu");
            await database.InScopeAsync(async p => await p.GetRequiredService<ILockRepository>().CreateAsync(@lock));
            var other = new EntityId(Guid.NewGuid());
            await database.CreateUserAsync(other, "Reviewer");

            var refused = await Assert.ThrowsAsync<EditCollectionException>(() => database.InScopeAsync(async p =>
            {
                var repository = p.GetRequiredService<ITaskRepository>();
                var task = await repository.FindByAsync(s.Task.Id);
                task.Rename(new StandardName("T1 Nu renamed"));
                await repository.UpdateAsync(task);
            }, other));

            Assert.Equal(s.Task.Id, refused.GetExceptions().Single().Id);
            Assert.Equal("T1 Nu", (await database.ReadAsync(p => p.GetRequiredService<ITaskRepository>().FindByAsync(s.Task.Id))).Name.Value);
        }

        [Fact]
        public async Task Workflow_with_its_admins_is_saved_and_read_back()
        {
            var proposal = Proposal.Factory.CreateFrom(ProposalTests.NewProposal("Iota", "1"));
            var workflow = Workflow.Factory.Create(new EntityId(Guid.NewGuid()), proposal.Id, WorkflowLinkType.PBS, new[] { new WorkflowAdmin(database.UserId) });
            await database.InScopeAsync(p =>
            {
                p.GetRequiredService<IProposalRepository>().Create(proposal);
                p.GetRequiredService<IWorkflowRepository>().Create(workflow);
                return Task.CompletedTask;
            });

            var read = await database.ReadAsync(p => p.GetRequiredService<IWorkflowRepository>().FindByProposalAsync(proposal.Id));

            Assert.Equal(WorkflowLinkType.PBS, read.LinkType);
            Assert.Equal(database.UserId, read.AdminUsers.Single().User);
        }

        [Fact]
        public async Task Activity_feed_and_comments_are_saved_and_read_back()
        {
            var proposal = await ProposalTests.CreateProposalAsync(database, "Kappa");
            var feed = ProposalActivityFeed.Factory.Create(new EntityId(Guid.NewGuid()), proposal, new[] { new Follower(database.UserId, new StandardName("Estimator")) });
            var comment = ProposalComment.Factory.Create(new EntityId(Guid.NewGuid()), feed.Id, new Collaborator(database.UserId, new StandardName("Estimator")),
                "Check the travel rates", new ZoneInfo("UTC"));
            await database.InScopeAsync(p =>
            {
                p.GetRequiredService<IProposalActivityRepository>().Create(feed);
                p.GetRequiredService<IProposalCommentRepository>().Create(comment);
                return Task.CompletedTask;
            });

            var readFeed = await database.ReadAsync(p => p.GetRequiredService<IProposalActivityRepository>().FindBySourceAsync(proposal.Id));
            var comments = await database.ReadAsync(p => p.GetRequiredService<IProposalCommentRepository>().FindByProposalAsync(proposal.Id));

            Assert.Equal(feed.Id, readFeed.Id);
            Assert.Equal("Estimator", readFeed.GetSnapshot().Followers.Single().Name);
            Assert.Equal("Check the travel rates", comments.Single().Content);
        }

        [Fact]
        public async Task Settings_and_import_reports_are_saved_and_read_back()
        {
            var proposal = await ProposalTests.CreateProposalAsync(database, "Lambda");
            await database.InScopeAsync(p =>
            {
                p.GetRequiredService<IImportReportRepository>().Create(ImportReport.Factory.Create(new EntityId(Guid.NewGuid()), proposal.Id, new ProposalName("Lambda", "1")));
                return Task.CompletedTask;
            });
            await database.InScopeAsync(async p =>
            {
                // The company row is initial data of the database.
                var defaults = await p.GetRequiredService<ICompanyDefaultsRepository>().GetAsync();
                defaults.UpdateName(new CompanyName("VALNOTEC Estimating"));
                await p.GetRequiredService<ICompanyDefaultsRepository>().UpdateAsync(defaults);
            });

            var read = await database.ReadAsync(p => p.GetRequiredService<ICompanyDefaultsRepository>().GetAsync());
            Assert.Equal("VALNOTEC Estimating", read.Name.Value);
            Assert.True(await database.ReadAsync(p => p.GetRequiredService<EstimatorDatabaseContext>().ImportReportSet.AnyAsync(r => r.ProposalDataId == proposal.Id.Value)));
        }
    }
}
