using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Jobs.Tests
{
    [Collection(EstimatorDatabase.Name)]
    public class LockCollaborationAndAccessTests
    {
        private readonly DomainHost host;

        public LockCollaborationAndAccessTests(DomainHost host) => this.host = host;

        [Fact]
        public async Task A_task_is_locked_for_its_user_refused_to_another_and_unlocked()
        {
            var ana = await host.CreateUserAsync();
            var tag = await host.CreateTagAsync(ana);
            await host.AssignTagsAsync(ana, ana, tag);
            var bob = await host.CreateUserAsync(tag);
            var proposal = await host.CreateProposalAsync(ana);
            var pbs = await host.CreatePBSAsync(ana, proposal);
            var task = await host.CreateTaskAsync(ana, proposal, pbs);

            await host.RunAsync(ana, async (services, recorders) =>
                recorders.Add(await services.GetService<ILockTaskService>().LockAsync(await DomainHost.FindTaskAsync(services, task))));

            var locks = await host.ReadAsync(ana, async services =>
                await services.GetService<ILockRepository>().ResolveLockInfoCollectionAsync(await DomainHost.FindTaskAsync(services, task)));
            Assert.True(locks.IsRoot(task));
            await Assert.ThrowsAsync<EditCollectionException>(() => host.RunAsync(bob, async (services, recorders) =>
            {
                var found = await DomainHost.FindTaskAsync(services, task);
                await services.GetService<IRenameTaskService>().RenameAsync(found, new StandardName(DomainHost.Unique("Bob's")));
                await services.GetService<ITaskRepository>().UpdateAsync(found);
            }));

            await host.RunAsync(ana, async (services, recorders) =>
                recorders.Add(await services.GetService<IUnlockTaskService>().UnlockAsync(await DomainHost.FindTaskAsync(services, task))));
            Assert.False((await host.ReadAsync(ana, async services =>
                await services.GetService<ILockRepository>().ResolveLockInfoCollectionAsync(await DomainHost.FindTaskAsync(services, task)))).Any());
        }

        [Fact]
        public async Task A_user_without_tags_locks_and_unlocks_a_task_of_their_proposal()
        {
            var user = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(user);
            var pbs = await host.CreatePBSAsync(user, proposal);
            var task = await host.CreateTaskAsync(user, proposal, pbs);

            await host.RunAsync(user, async (services, recorders) =>
                recorders.Add(await services.GetService<ILockTaskService>().LockAsync(await DomainHost.FindTaskAsync(services, task))));
            Assert.True((await host.ReadAsync(user, async services =>
                await services.GetService<ILockRepository>().ResolveLockInfoCollectionAsync(await DomainHost.FindTaskAsync(services, task)))).IsRoot(task));

            await host.RunAsync(user, async (services, recorders) =>
                recorders.Add(await services.GetService<IUnlockTaskService>().UnlockAsync(await DomainHost.FindTaskAsync(services, task))));
            Assert.False((await host.ReadAsync(user, async services =>
                await services.GetService<ILockRepository>().ResolveLockInfoCollectionAsync(await DomainHost.FindTaskAsync(services, task)))).Any());
        }

        [Fact]
        public async Task A_comment_joins_the_activity_feed_the_handlers_write_for_a_task()
        {
            var user = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(user);
            var pbs = await host.CreatePBSAsync(user, proposal);
            var task = await host.CreateTaskAsync(user, proposal, pbs);
            var commenter = await host.CreateUserAsync();

            await host.RunAsync(commenter, async (services, recorders) =>
            {
                var feed = await services.GetService<ITaskActivityRepository>().FindBySourceAsync(task);
                var response = await services.GetService<ICreateTaskCommentService>()
                    .CreateCommentAsync(feed, new CommentReplyInfo(EntityId.NextId(), new Content("Starts in February."), commenter, host.Zone));
                services.GetService<ITaskCommentRepository>().Create(response.Comment);
                if (response.FollowerAdded)
                    services.GetService<ITaskActivityRepository>().Update(feed);
                recorders.Add(response.Comment);
                recorders.Add(feed);
            });

            var (comments, events, followers) = await host.ReadAsync(user, async services =>
            {
                var feed = await services.GetService<ITaskActivityRepository>().FindBySourceAsync(task);
                return (await services.GetService<ITaskCommentRepository>().FindByActivityAsync(feed.Id),
                    await services.GetService<ITaskEventInfoRepository>().FindByActivityAsync(feed.Id), feed.GetFollowers());
            });
            Assert.Contains(followers, f => f.User == commenter);
            Assert.Equal("Starts in February.", Assert.Single(comments).Content);
            Assert.Contains(events, e => e.Data.Type == EventType.TaskCreated);
            Assert.Contains(events, e => e.Data.Type == EventType.TaskCommentCreated);
            Assert.Single(await host.ReadAsync(user, async services =>
                await services.GetService<ITaskActivityRepository>().FindByTasksAsync(new[] { await DomainHost.FindTaskAsync(services, task) })));
        }

        [Fact]
        public async Task An_access_tag_hides_a_proposal_from_a_user_without_it()
        {
            var ana = await host.CreateUserAsync();
            var tag = await host.CreateTagAsync(ana);
            await host.AssignTagsAsync(ana, ana, tag);
            var bob = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(ana);

            async System.Threading.Tasks.Task<bool> CanAccess(EntityId user) => await host.ReadAsync(user, async services =>
                await services.GetService<IContextUserCanAccessTaggableSourceService>().CanAccessAsync(
                    new ITaggableSource[] { await DomainHost.FindProposalAsync(services, proposal) }, ComponentType.Proposal));

            Assert.True(await CanAccess(ana));
            Assert.False(await CanAccess(bob));
            await host.AssignTagsAsync(ana, bob, tag);
            Assert.True(await CanAccess(bob));
        }

        [Fact]
        public async Task A_template_tagged_with_the_users_tags_gains_and_loses_a_tag()
        {
            var ana = await host.CreateUserAsync();
            var (a, b, c) = (await host.CreateTagAsync(ana), await host.CreateTagAsync(ana), await host.CreateTagAsync(ana));
            await host.AssignTagsAsync(ana, ana, a, b);
            var template = await host.RunAsync(ana, async (services, recorders) =>
            {
                var created = await services.GetService<ICreateProposalTemplateService>().CreateAsync(new TemplateName(DomainHost.Unique("Template")), new StandardText("Template"));
                services.GetService<IProposalTemplateRepository>().Create(created);
                recorders.Add(created);
                return created.Id;
            });
            await host.AssignTagsAsync(ana, ana, a, b, c);

            async System.Threading.Tasks.Task<EntityId[]> TagsAsync() =>
                (await host.ReadAsync(ana, services => services.GetService<ITaggableComponentRepository>().FindBySourceAsync(template, ComponentType.ProposalTemplate)))
                    .Tags.Select(t => t.Tag).OrderBy(t => t.Value).ToArray();
            Task UpdateAsync(params EntityId[] tags) => host.RunAsync(ana, async (services, recorders) =>
            {
                var component = await services.GetService<ITaggableComponentRepository>().FindBySourceAsync(template, ComponentType.ProposalTemplate);
                recorders.AddRange((await services.GetService<IUpdateProposalTemplateTagsService>().UpdateAsync(template,
                    services.GetService<ITaggableProcessHelperService>().GetModifications(component, tags),
                    await services.GetService<ITaggableUserRepository>().FindBySourceAsync(ana))).Aggregates);
            });

            Assert.Equal(new[] { a, b }.OrderBy(t => t.Value), await TagsAsync());
            await UpdateAsync(a, b, c);
            Assert.Equal(new[] { a, b, c }.OrderBy(t => t.Value), await TagsAsync());
            await UpdateAsync(a, c);
            Assert.Equal(new[] { a, c }.OrderBy(t => t.Value), await TagsAsync());
        }
    }
}
