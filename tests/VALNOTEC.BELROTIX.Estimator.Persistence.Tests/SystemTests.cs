using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;
using Task = System.Threading.Tasks.Task;
using ModelTask = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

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
        public async Task A_role_with_users_cannot_be_deleted()
        {
            var role = await database.ReadAsync(p => p.GetRequiredService<ISecurityRoleRepository>().FindByAsync(database.RoleId));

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
        public async Task Access_tags_on_components_are_saved()
        {
            var s = await StructureTests.CreateStructureAsync(database, "Theta");
            var tag = await TagTaskAsync(s.Proposal.Id, s.Child.Id, s.Task.Id, "Theta");

            var tags = await database.ReadAsync(p => p.GetRequiredService<ITaggableComponentRepository>().ResolveTasksTagsAsync(new[] { s.Task.Id }));
            Assert.Equal(tag.Id, tags.Single().Value.Single().Tag);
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
        public async Task Workflow_found_by_id_has_its_admins()
        {
            var proposal = Proposal.Factory.CreateFrom(ProposalTests.NewProposal("Omicron", "1"));
            var workflow = Workflow.Factory.Create(new EntityId(Guid.NewGuid()), proposal.Id, WorkflowLinkType.Task, new[] { new WorkflowAdmin(database.UserId) });
            await database.InScopeAsync(p =>
            {
                p.GetRequiredService<IProposalRepository>().Create(proposal);
                p.GetRequiredService<IWorkflowRepository>().Create(workflow);
                return Task.CompletedTask;
            });

            var read = await database.ReadAsync(p => p.GetRequiredService<IWorkflowRepository>().FindByIdAsync(workflow.Id));

            Assert.Equal(database.UserId, read.AdminUsers.Single().User);
        }

        [Fact]
        public async Task Element_of_a_proposal_without_a_workflow_row_has_no_workflow_validation()
        {
            var proposal = Proposal.Factory.CreateFrom(ProposalTests.NewProposal("Pi", "1"));
            await database.InScopeAsync(p =>
            {
                p.GetRequiredService<IProposalRepository>().Create(proposal);
                return Task.CompletedTask;
            });
            var element = ProposalBreakdownStructure.Factory.Create(new EntityId(Guid.NewGuid()), proposal.Id, new ElementName("1 Pi"));

            Assert.False(await database.ReadAsync(p =>
                p.GetRequiredService<IWorkflowAssociatedUserEditManagerRepository>().HasWorkflowValidationAsync(element, EditAction.Update)));
        }

        [Fact]
        public async Task Items_of_stored_and_new_tasks_are_checked_together_under_an_element_workflow()
        {
            var s = await StructureTests.CreateStructureAsync(database, "Sigma");
            await database.InScopeAsync(async p =>
                (await p.GetRequiredService<EstimatorDatabaseContext>().WorkflowSet.SingleAsync(w => w.ProposalId == s.Proposal.Id.Value)).LinkType = (byte)WorkflowLinkType.PBS);
            var task = ModelTask.Factory.CreateFrom(new TaskSnapshot
            {
                Id = Guid.NewGuid(), Proposal = s.Proposal.Id.Value, ProposalBreakdownStructure = s.Child.Id.Value, Name = "T2 Sigma", Quantity = 1,
                Duration = new TaskSnapshot.DurationSnapshot { Constraint = 12, Offset = 0, Duration = 6 }
            });
            var sows = new[] { TaskSOW.Factory.Create(new EntityId(Guid.NewGuid()), s.Task.Id), TaskSOW.Factory.Create(new EntityId(Guid.NewGuid()), task.Id) };

            var verifications = await database.ReadAsync(async p =>
            {
                await p.GetRequiredService<ITaskRepository>().CreateAsync(task);
                return await p.GetRequiredService<IWorkflowAssociatedUserEditManagerRepository>().IsAssociatedUserAsync(database.UserId, sows);
            });

            Assert.All(sows, sow => Assert.True(verifications.GetVerification(sow).IsAssociated));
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
        public async Task Activity_feed_that_is_not_stored_is_found_as_null()
        {
            Assert.Null(await database.ReadAsync(p => p.GetRequiredService<IProposalActivityRepository>().FindByAsync(new EntityId(Guid.NewGuid()))));
        }

        [Fact]
        public async Task Activity_feed_of_a_proposal_without_one_is_found_as_null()
        {
            Assert.Null(await database.ReadAsync(p => p.GetRequiredService<IProposalActivityRepository>().FindByProposalAsync(new EntityId(Guid.NewGuid()))));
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

        [Fact]
        public async Task Company_and_report_defaults_are_added_when_no_row_is_stored()
        {
            await database.InScopeAsync(async p =>
            {
                var context = p.GetRequiredService<EstimatorDatabaseContext>();
                context.CompanyDataSet.RemoveRange(await context.CompanyDataSet.ToListAsync());
                context.ReportDefaultsSet.RemoveRange(await context.ReportDefaultsSet.ToListAsync());
            });
            var options = new ReportOptions(new ReportFooter("Confidential"), Enumerable.Range(0, 4).Select(_ => new HeadLine(string.Empty)).ToArray());
            await database.InScopeAsync(async p =>
            {
                await p.GetRequiredService<ICompanyDefaultsRepository>().UpdateAsync(CompanyDefaults.Factory.Create(new EntityId(Guid.NewGuid()), new CompanyName("VALNOTEC")));
                await p.GetRequiredService<IReportDefaultsRepository>().UpdateAsync(ReportDefaults.Factory.Create(new EntityId(Guid.NewGuid()), options));
            });

            Assert.Equal("VALNOTEC", (await database.ReadAsync(p => p.GetRequiredService<ICompanyDefaultsRepository>().GetAsync())).Name.Value);
            Assert.Equal("Confidential", (await database.ReadAsync(p => p.GetRequiredService<IReportDefaultsRepository>().GetAsync())).Settings.ReportFooter.Value);
        }
    }
}
