using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Tests
{
    public class LockWorkflowAndCollaborationRuleTests
    {
        private static EntityLock NewPBSLock(EntityId pbs) =>
            EntityLock.Factory.Create(EntityId.NextId(), EntityId.NextId(), new ZoneTimestamp(new ZoneInfo("UTC")),
                LockUserInfo.Factory.Create(EntityId.NextId(), new StandardName("Ana")),
                LockObject.Factory.CreateRoot(pbs, LockAggregateType.PBS));

        [Fact]
        public void A_lock_refuses_an_item_it_already_holds()
        {
            var @lock = NewPBSLock(EntityId.NextId());
            var task = EntityId.NextId();
            @lock.Lock(task, LockAggregateType.Task);

            var e = Assert.Throws<InvalidOperationException>(() => @lock.Lock(task, LockAggregateType.Task));
            Assert.Equal("Already has lock", e.Message);
        }

        [Fact]
        public void A_lock_refuses_its_own_root()
        {
            var pbs = EntityId.NextId();
            var @lock = NewPBSLock(pbs);

            var e = Assert.Throws<InvalidOperationException>(() => @lock.Lock(pbs, LockAggregateType.PBS));
            Assert.Equal("Cannot lock root again", e.Message);
        }

        [Fact]
        public void A_step_assignment_is_refused_for_a_disabled_link()
        {
            Assert.Throws<InvalidOperationException>(() => new WorkflowStepAssignment(
                EntityId.NextId(), EntityId.NextId(), EntityId.NextId(), WorkflowLinkType.Disabled));
        }

        [Fact]
        public void Disabling_a_workflow_records_the_link_change_then_the_disable()
        {
            var workflow = Workflow.Model.Workflow.Factory.Create(EntityId.NextId(), EntityId.NextId(), WorkflowLinkType.PBS, new WorkflowAdmin[0]);

            workflow.UpdateLinkType(WorkflowLinkType.Disabled);

            var events = workflow.GetEvents().ToArray();
            Assert.Equal(2, events.Length);
            Assert.IsType<WorkflowLinkTypeUpdated>(events[0]);
            Assert.IsType<Workflow.Model.DomainEvents.WorkflowDisabled>(events[1]);
        }

        [Fact]
        public async Task A_task_step_override_without_users_records_no_user_change_for_one_task_or_by_name()
        {
            var step = new WorkflowStep(EntityId.NextId(), EntityId.NextId(), EntityId.NextId(), new StandardName("Review"), null, 1, false, null, null, false);
            var created = new List<WorkflowStepOverride>();
            var service = new CreateBatchTaskWorkflowStepOverrideService(new SpreadAndLockEditRuleTests.Provider(new Dictionary<Type, object>
            {
                [typeof(IWorkflowStepRepository)] = SpreadAndLockEditRuleTests.Fake<IWorkflowStepRepository>((name, args) => Task.FromResult(step)),
                [typeof(IWorkflowStepOverrideRepository)] = SpreadAndLockEditRuleTests.Fake<IWorkflowStepOverrideRepository>((name, args) =>
                {
                    created.Add((WorkflowStepOverride)args[0]);
                    return Task.CompletedTask;
                })
            }));
            var task = EntityId.NextId();
            var taskName = new StandardName("Design");

            await service.CreateBatchAsync(task, new[] { new CreateTaskWorkflowOverride(step.Id, null, null) });
            await service.CreateBatchAsync(EntityId.NextId(), new Dictionary<StandardName, EntityId> { [taskName] = task },
                new[] { new CreateMultipleTaskWorkflowOverride(taskName, new[] { new CreateTaskWorkflowOverride(step.Id, null, null) }) });

            Assert.Equal(2, created.Count);
            Assert.All(created, o => Assert.Null(Assert.IsType<WorkflowStepTaskOverrideUpdated>(Assert.Single(o.GetEvents())).Previous));
        }

        [Fact]
        public void Revoking_access_on_a_category_clears_its_features_only()
        {
            var role = SecurityRole.Factory.Create(EntityId.NextId(), new StandardName("Estimator"), new StandardText("Estimates"),
                new[] { new RolePermissionInfo(FeatureId.Tasks, PermissionSet.Full), new RolePermissionInfo(FeatureId.Users, PermissionSet.Full) });

            role.DisableCategoryFeaturesPermission(new CategoryPermissionInfo(nameof(FeatureCategory.Estimates), (short)PermissionSet.Access));

            Assert.Equal(PermissionSet.Empty, role.PermissionsInfo.Single(p => p.Feature == FeatureId.Tasks).PermissionSet);
            Assert.Equal(PermissionSet.Full, role.PermissionsInfo.Single(p => p.Feature == FeatureId.Users).PermissionSet);
            Assert.DoesNotContain(role.GetSnapshot().PermissionsInfo, p => p.Feature == FeatureId.Tasks);
        }

        [Fact]
        public async Task A_disabled_user_cannot_comment()
        {
            var author = User.Factory.CreateExternal(EntityId.NextId(), new EmailAddress("ana@example.com"), new StandardName("Ana"),
                new UserExternalId("ana"), EntityId.NextId(), true);
            var feed = TaskActivityFeed.Factory.CreateFrom(new TaskActivitySnapshot
            {
                Id = Guid.NewGuid(),
                Source = Guid.NewGuid(),
                Followers = new ActivityFeedSnapshot.FollowerSnapshot[0]
            });
            var service = new CreateTaskCommentService(new UserRepositoryStub(author));

            await Assert.ThrowsAsync<UserDisabledException>(() =>
                service.CreateCommentAsync(feed, new CommentReplyInfo(EntityId.NextId(), new Content("Check the rates"), author.Id, new ZoneInfo("UTC"))));
            Assert.Empty(feed.GetEvents());
        }

        [Fact]
        public void A_user_who_leaves_the_system_feed_is_excluded()
        {
            var feed = SystemActivityFeed.Factory.CreateFrom(new SystemActivitySnapshot
            {
                Id = Guid.NewGuid(),
                Source = Guid.NewGuid(),
                Followers = new ActivityFeedSnapshot.FollowerSnapshot[0]
            });
            var follower = new Follower(EntityId.NextId(), new StandardName("Ana"));

            feed.Remove(follower);

            Assert.True(feed.IsExcluded(follower.User));
            Assert.False(feed.HasFollower(follower));
            Assert.IsType<SystemFollowerRemoved>(Assert.Single(feed.GetEvents()));
        }

        [Fact]
        public void A_user_renamed_after_leaving_the_system_feed_can_join_it_again()
        {
            var feed = SystemActivityFeed.Factory.CreateFrom(new SystemActivitySnapshot
            {
                Id = Guid.NewGuid(),
                Source = Guid.NewGuid(),
                Followers = new ActivityFeedSnapshot.FollowerSnapshot[0]
            });
            var user = EntityId.NextId();
            feed.Remove(new Follower(user, new StandardName("Ana")));

            feed.Add(new Follower(user, new StandardName("Ana Lee")));

            Assert.False(feed.IsExcluded(user));
        }

        private sealed class UserRepositoryStub : IUserRepository
        {
            private readonly User user;

            public UserRepositoryStub(User user) => this.user = user;

            public Task<User> FindByIdAsync(EntityId id, IUserCache cache = null) => Task.FromResult(id == user.Id ? user : null);

            public Task<bool> ExistsAsync(EmailAddress email) => throw new NotSupportedException();
            public Task<bool> ExistsAsync(UserExternalId externalId) => throw new NotSupportedException();
            public Task<bool> CanChangeEmailAsync(User user, EmailAddress email) => throw new NotSupportedException();
            public Task<bool> CanChangeExternalIdAsync(User user, UserExternalId externalId) => throw new NotSupportedException();
            public Task<User> FindByEmailAsync(EmailAddress email) => throw new NotSupportedException();
            public Task<User> FindByExternalIdAsync(string externalId) => throw new NotSupportedException();
            public Task<IEnumerable<User>> FindAllBySecurityRoleIdAsync(EntityId securityRoleId) => throw new NotSupportedException();
            public Task<IEnumerable<User>> FindAllAsync() => throw new NotSupportedException();
            public void Create(User user) => throw new NotSupportedException();
            public void Update(User user) => throw new NotSupportedException();
            public void Delete(User user) => throw new NotSupportedException();
        }
    }
}
