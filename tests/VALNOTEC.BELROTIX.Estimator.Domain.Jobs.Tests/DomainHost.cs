using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Example;
using VALNOTEC.BELROTIX.Estimator.Persistence.Configuration;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using Xunit;
using ProposalTask = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Jobs.Tests
{
    [CollectionDefinition(Name)]
    public sealed class EstimatorDatabase : ICollectionFixture<DomainHost>
    {
        public const string Name = "Estimator database";
    }

    /// <summary>
    /// Persistence on MariaDB (a fresh database estimator_jobs, or ESTIMATOR_JOBS_CONNECTION) and the
    /// domain, run by the example's EstimatorHost; each call runs in its own scope as one user:
    /// services, then dispatch of what they recorded, then save.
    /// </summary>
    public sealed class DomainHost : IDisposable
    {
        public const string DefaultConnection = "Server=127.0.0.1;Port=3306;Database=estimator_jobs;User=estimator;Password=estimator";

        private readonly EstimatorHost host;

        public DomainHost()
        {
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["Data:DefaultConnection:DatabaseType"] = "MySql",
                    ["Data:DefaultConnection:ConnectionString"] = Environment.GetEnvironmentVariable("ESTIMATOR_JOBS_CONNECTION") ?? DefaultConnection
                })
                .Build();

            var services = new ServiceCollection();
            services.AddPersistence(configuration);
            using (var provider = services.BuildServiceProvider())
            using (var scope = provider.CreateScope())
                scope.ServiceProvider.GetRequiredService<MySqlDbContext>().Database.EnsureDeleted();
            this.host = new EstimatorHost(configuration);
        }

        public EntityId Session => this.host.Session;

        public ZoneInfo Zone => this.host.Zone;

        public static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        public Task<T> RunAsync<T>(EntityId user, Func<IServiceProvider, List<IDomainEventRecorder>, Task<T>> call) =>
            this.host.RunAsync(user, call);

        public Task RunAsync(EntityId user, Func<IServiceProvider, List<IDomainEventRecorder>, Task> call) =>
            RunAsync<bool>(user, async (services, recorders) => { await call(services, recorders); return true; });

        public Task<T> ReadAsync<T>(EntityId user, Func<IServiceProvider, Task<T>> read) =>
            this.host.ReadAsync(user, read);

        /// <summary>
        /// A security role and a user in it (no context: as the first user is set up), then the
        /// given access tags on the user.
        /// </summary>
        public async Task<EntityId> CreateUserAsync(params EntityId[] tags)
        {
            var userId = await RunAsync(null, async (services, recorders) =>
            {
                var role = await services.GetRequiredService<ICreateSecurityRoleService>().CreateAsync(new StandardName(Unique("Role")), new StandardText("Role"));
                services.GetRequiredService<ISecurityRoleRepository>().Create(role);
                var name = Unique("User");
                var user = await services.GetRequiredService<ICreateBELROTIXUserService>()
                    .CreateAsync(new EmailAddress(name.Replace(" ", ".") + "@example.com"), new StandardName(name), Password.Create("Secret#2026"), role.Id, false);
                services.GetRequiredService<IUserRepository>().Create(user);

                recorders.Add(role);
                recorders.Add(user);
                return user.Id;
            });

            if (tags.Length > 0)
                await AssignTagsAsync(userId, userId, tags);

            return userId;
        }

        public Task<EntityId> CreateTagAsync(EntityId user) =>
            RunAsync(user, async (services, recorders) =>
            {
                var tag = await services.GetRequiredService<ICreateAccessTagService>().CreateAsync(new StandardName(Unique("Tag")), new StandardText("Tag"));
                services.GetRequiredService<IAccessTagRepository>().Create(tag);

                recorders.Add(tag);
                return tag.Id;
            });

        public Task AssignTagsAsync(EntityId actingUser, EntityId user, params EntityId[] tags) =>
            RunAsync(actingUser, async (services, recorders) =>
            {
                var target = await services.GetRequiredService<IUserRepository>().FindByIdAsync(user);
                recorders.Add(await services.GetRequiredService<IUpdateUserTagsService>().UpdateAsync(target, tags));
            });

        /// <summary>
        /// A proposal over 2027 in months.
        /// </summary>
        public Task<EntityId> CreateProposalAsync(EntityId user, string name = null) =>
            RunAsync(user, async (services, recorders) =>
            {
                var proposal = await services.GetRequiredService<ICreateProposalWithPeriodService>()
                    .CreateAsync(new ProposalName(name ?? Unique("Proposal"), "1"), new StandardText("Proposal"),
                        new Period(new DateTime(2027, 1, 1), new DateTime(2027, 12, 31), TimeUnit.Month), new DateTime(2027, 12, 31),
                        Timescale.Month, FiscalStartMonth.JanThruDec, FiscalYearDefinition.FirstMonth, TimeUnit.Month);
                services.GetRequiredService<IProposalRepository>().Create(proposal);

                recorders.Add(proposal);
                return proposal.Id;
            });

        public Task<EntityId> CreatePBSAsync(EntityId user, EntityId proposal, string name = null, EntityId parent = null) =>
            RunAsync(user, async (services, recorders) =>
            {
                var create = services.GetRequiredService<ICreateProposalBreakdownStructureService>();
                var pbs = parent == null ? await create.CreateAsync(Guid.NewGuid(), proposal.Value, new ElementName(name ?? Unique("PBS")), true)
                    : await create.CreateSubAsync(Guid.NewGuid(), parent.Value, proposal.Value, new ElementName(name ?? Unique("PBS")), true);
                await services.GetRequiredService<IProposalBreakdownStructureRepository>().CreateAsync(pbs);

                recorders.Add(pbs);
                return pbs.Id;
            });

        /// <summary>
        /// A task from February to July 2027.
        /// </summary>
        public Task<EntityId> CreateTaskAsync(EntityId user, EntityId proposal, EntityId pbs, string name = null) =>
            RunAsync(user, async (services, recorders) =>
            {
                var task = await services.GetRequiredService<ICreateTaskService>().CreateAsync(EntityId.NextId(),
                    new TaskAggregateInfo(await FindProposalAsync(services, proposal), await services.GetRequiredService<IProposalBreakdownStructureRepository>().FindByAsync(pbs)),
                    new CreateTaskInfo(new StandardName(name ?? Unique("Task")), new Period(new DateTime(2027, 2, 1), new DateTime(2027, 7, 31), TimeUnit.Month)));
                await services.GetRequiredService<ITaskRepository>().CreateAsync(task);

                recorders.Add(task);
                return task.Id;
            });

        /// <summary>
        /// The resource ENG and the system EVEN curve, brought into the proposal's libraries as a
        /// library sync brings them.
        /// </summary>
        public Task SyncLibrariesAsync(EntityId user, EntityId proposal) =>
            RunAsync(user, async (services, recorders) =>
            {
                var libraries = services.GetRequiredService<IResourceLibraryRepository>();
                var library = await libraries.FindByProposalAsync(proposal);
                library.Sync(new[]
                {
                    new DirectRateElementSyncDTO
                    {
                        Resource = new StandardName("ENG"), Description = new StandardText("Engineer"),
                        ResourceType = new StandardName("Labor"), RateType = new StandardName("Hours")
                    }
                });
                libraries.Update(library);

                var curveLibraries = services.GetRequiredService<ICurveLibraryRepository>();
                var curves = services.GetRequiredService<ISyncCurveService>().Sync(await curveLibraries.FindByProposalAsync(proposal), new[]
                {
                    new CurveSyncDTO { Name = new StandardName("EVEN"), Description = new StandardText("Even"), Type = CurveType.System, Weights = Enumerable.Repeat(1d, 12).ToArray() }
                });
                curveLibraries.Update(curves);

                recorders.Add(library);
                recorders.Add(curves);
            });

        /// <summary>
        /// Locks and unlocks the task, comments on it and renames it, and reads back the lock
        /// released, the comment on its feed and the new name.
        /// </summary>
        public async Task EditTaskAsync(EntityId user, EntityId task)
        {
            await RunAsync(user, async (services, recorders) =>
                recorders.Add(await services.GetRequiredService<ILockTaskService>().LockAsync(await FindTaskAsync(services, task))));
            await RunAsync(user, async (services, recorders) =>
                recorders.Add(await services.GetRequiredService<IUnlockTaskService>().UnlockAsync(await FindTaskAsync(services, task))));
            Assert.False((await ReadAsync(user, async services =>
                await services.GetRequiredService<ILockRepository>().ResolveLockInfoCollectionAsync(await FindTaskAsync(services, task)))).Any());

            await RunAsync(user, async (services, recorders) =>
            {
                var feed = await services.GetRequiredService<ITaskActivityRepository>().FindBySourceAsync(task);
                var response = await services.GetRequiredService<ICreateTaskCommentService>()
                    .CreateCommentAsync(feed, new CommentReplyInfo(EntityId.NextId(), new Content("Checked."), user, Zone));
                services.GetRequiredService<ITaskCommentRepository>().Create(response.Comment);
                if (response.FollowerAdded)
                    services.GetRequiredService<ITaskActivityRepository>().Update(feed);
                recorders.Add(response.Comment);
                recorders.Add(feed);
            });
            var name = new StandardName(Unique("Renamed"));
            await RunAsync(user, async (services, recorders) =>
            {
                var found = await FindTaskAsync(services, task);
                await services.GetRequiredService<IRenameTaskService>().RenameAsync(found, name);
                await services.GetRequiredService<ITaskRepository>().UpdateAsync(found);
                recorders.Add(found);
            });

            var (renamed, comments) = await ReadAsync(user, async services => (await FindTaskAsync(services, task),
                await services.GetRequiredService<ITaskCommentRepository>().FindByActivityAsync((await services.GetRequiredService<ITaskActivityRepository>().FindBySourceAsync(task)).Id)));
            Assert.Equal(name, renamed.Name);
            Assert.Equal("Checked.", Assert.Single(comments).Content);
        }

        public static Task<Proposal> FindProposalAsync(IServiceProvider services, EntityId proposal) =>
            services.GetRequiredService<IProposalRepository>().FindByAsync(proposal);

        public static Task<ProposalTask> FindTaskAsync(IServiceProvider services, EntityId task) =>
            services.GetRequiredService<ITaskRepository>().FindByAsync(task);

        public void Dispose() => this.host.Dispose();
    }
}
