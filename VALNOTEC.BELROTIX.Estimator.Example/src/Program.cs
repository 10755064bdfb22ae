/*
 * Runs an end-to-end example of the estimator domain through EstimatorHost. Each step is a
 * separate RunAsync call with its own scope, and its changes are saved before the next step
 * starts, so later steps reload what they need by the ids earlier steps return. Aggregates added
 * to recorders have their events dispatched before the save. The first call runs without a user to
 * create the role and user; every later call runs as that user, and the last one prints the
 * proposal, breakdown, task, spread estimate, lock state, comment and activity.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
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
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using ProposalTask = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Example
{
    /// <summary>
    /// Sets up a security role and a user, then builds a small proposal as that user: a period,
    /// a breakdown element, a task, a resource alias with an estimate spread over the task, a lock
    /// taken and released on the task and a comment on it; then prints what it reads back.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Returns 0 whenever it completes. A failing step's changes are discarded by the host and
        /// the exception propagates out of Main.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            // appsettings.json is read from the application base directory, so it must sit next to
            // the built program. The host takes its persistence settings from this configuration.
            var configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();

            // Disposing the host disposes its service provider once the last step has finished.
            using (var host = new EstimatorHost(configuration))
            {
                // A timestamp to the second is appended to every created name, so repeated runs
                // give distinct role, user, tag and proposal names. Two runs within the same
                // second would share it.
                var suffix = DateTime.UtcNow.ToString("yyyyMMddHHmmss");

                // No user exists yet, so null is passed and the dispatcher gets no domain context.
                // The role is created first because the user needs the role's Id.
                var userId = await host.RunAsync(null, async (services, recorders) =>
                {
                    var role = await services.GetService<ICreateSecurityRoleService>()
                        .CreateAsync(new StandardName("Estimators " + suffix), new StandardText("Example role"));
                    services.GetService<ISecurityRoleRepository>().Create(role);

                    var user = await services.GetService<ICreateBELROTIXUserService>()
                        .CreateAsync(new EmailAddress($"ana.{suffix}@example.com"), new StandardName("Ana " + suffix), Password.Create("Secret#2026"), role.Id, false);
                    services.GetService<IUserRepository>().Create(user);

                    // Recorded so the host dispatches the role's and the user's events before
                    // saving.
                    recorders.Add(role);
                    recorders.Add(user);
                    return user.Id;
                });

                // The user's access tag: what the user creates carries it.
                var tagId = await host.RunAsync(userId, async (services, recorders) =>
                {
                    // Runs as the new user, so the dispatcher carries that user's context while
                    // the tag is created.
                    var tag = await services.GetService<ICreateAccessTagService>()
                        .CreateAsync(new StandardName("Engineering " + suffix), new StandardText("Example tag"));
                    services.GetService<IAccessTagRepository>().Create(tag);

                    recorders.Add(tag);
                    return tag.Id;
                });
                // The user is reloaded in this new scope. What UpdateAsync returns is recorded,
                // not the user itself, and the Id returned here is not used.
                await host.RunAsync(userId, async (services, recorders) =>
                {
                    var user = await services.GetService<IUserRepository>().FindByIdAsync(userId);
                    var taggable = await services.GetService<IUpdateUserTagsService>().UpdateAsync(user, new[] { tagId });

                    recorders.Add(taggable);
                    return taggable.Id;
                });

                // Bounds of a one-year proposal period; end is also passed on its own as a further
                // argument below.
                var start = new DateTime(2027, 1, 1);
                var end = new DateTime(2027, 12, 31);

                // Month is used as the period unit, the timescale and the final time unit
                // argument, and the fiscal year starts with January.
                var proposalId = await host.RunAsync(userId, async (services, recorders) =>
                {
                    var proposal = await services.GetService<ICreateProposalWithPeriodService>()
                        .CreateAsync(new ProposalName("Example " + suffix, "1"), new StandardText("Example proposal"),
                            new Period(start, end, TimeUnit.Month), end, Timescale.Month,
                            FiscalStartMonth.JanThruDec, FiscalYearDefinition.FirstMonth, TimeUnit.Month);
                    services.GetService<IProposalRepository>().Create(proposal);

                    recorders.Add(proposal);
                    return proposal.Id;
                });

                // The new element gets a fresh Guid, and proposalId.Value passes the underlying id
                // of the proposal created in the previous step.
                var pbsId = await host.RunAsync(userId, async (services, recorders) =>
                {
                    var pbs = await services.GetService<ICreateProposalBreakdownStructureService>()
                        .CreateAsync(Guid.NewGuid(), proposalId.Value, new ElementName("1 Engineering"), true);
                    await services.GetService<IProposalBreakdownStructureRepository>().CreateAsync(pbs);

                    recorders.Add(pbs);
                    return pbs.Id;
                });

                // The proposal and element are reloaded by id, because the instances from earlier
                // steps belonged to scopes that have ended. The task spans six months inside the
                // proposal period.
                var taskId = await host.RunAsync(userId, async (services, recorders) =>
                {
                    var proposal = await services.GetService<IProposalRepository>().FindByAsync(proposalId);
                    var pbs = await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(pbsId);
                    var task = await services.GetService<ICreateTaskService>()
                        .CreateAsync(EntityId.NextId(), new TaskAggregateInfo(proposal, pbs),
                            new CreateTaskInfo(new StandardName("1.1 Design"), new Period(new DateTime(2027, 2, 1), new DateTime(2027, 7, 31), TimeUnit.Month)));
                    await services.GetService<ITaskRepository>().CreateAsync(task);

                    recorders.Add(task);
                    return task.Id;
                });

                // Library sync, curve sync and alias creation share one scope and one save, so the
                // alias is stored only together with the resource and curve it depends on.
                await host.RunAsync(userId, async (services, recorders) =>
                {
                    var proposal = await services.GetService<IProposalRepository>().FindByAsync(proposalId);
                    var pbs = await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(pbsId);
                    // The resource comes into the proposal's library as a library sync brings it.
                    var libraries = services.GetService<IResourceLibraryRepository>();
                    var library = await libraries.FindByProposalAsync(proposalId);
                    // Sync adds the ENG labor resource to the proposal's library, and Update marks
                    // the library for saving.
                    library.Sync(new[]
                    {
                        new DirectRateElementSyncDTO
                        {
                            Resource = new StandardName("ENG"), Description = new StandardText("Engineer"),
                            ResourceType = new StandardName("Labor"), RateType = new StandardName("Hours")
                        }
                    });
                    libraries.Update(library);
                    recorders.Add(library);

                    // So is the system EVEN curve the estimate is spread with.
                    var curveLibraries = services.GetService<ICurveLibraryRepository>();
                    // Twelve weights of 1 give the EVEN curve equal weight in every position.
                    var curves = services.GetService<ISyncCurveService>().Sync(await curveLibraries.FindByProposalAsync(proposalId), new[]
                    {
                        new CurveSyncDTO { Name = new StandardName("EVEN"), Description = new StandardText("Even"), Type = CurveType.System, Weights = Enumerable.Repeat(1d, 12).ToArray() }
                    });
                    curveLibraries.Update(curves);
                    recorders.Add(curves);

                    // Built from the library's ENG entry, so the Sync above must come first. The
                    // other identity parts are empty or null.
                    var identity = ResourceIdentity.Factory.Create(library.GetResourceInfo(new StandardName("ENG")), IndirectPoolInfo.Empty, RateBandInfo.Empty,
                        null, null, AccountingCalendarInfo.Empty);
                    var alias = await services.GetService<ICreateResourceAliasService>()
                        .CreateAsync(EntityId.NextId(), new ResourceAliasAggregateInfo(proposal, pbs), new StandardName("Engineer"), identity, ResourceAliasType.Direct);
                    await services.GetService<IResourceAliasRepository>().CreateAsync(alias);

                    recorders.Add(alias);
                    return alias.Id;
                });

                await host.RunAsync(userId, async (services, recorders) =>
                {
                    var pbs = await services.GetService<IProposalBreakdownStructureRepository>().FindByAsync(pbsId);
                    var task = await services.GetService<ITaskRepository>().FindByAsync(taskId);
                    // Single throws unless exactly one alias exists for the element; here only one
                    // was created.
                    var alias = (await services.GetService<IResourceAliasRepository>().FindByPBSAsync(pbsId)).Single();
                    // Ties the alias to the task with an amount of 1200, which the final read
                    // spreads over the task's months.
                    var estimate = await services.GetService<ICreateResourceEstimateService>()
                        .CreateAsync(new ResourceEstimateAggregateInfo(pbs, task, alias, false), 1200d);
                    await services.GetService<IResourceEstimateRepository>().CreateAsync(estimate);

                    recorders.Add(estimate);
                    return estimate.Id;
                });

                // Returns the task so it can serve as the aggregate whose locks are resolved next.
                var lockedBy = await host.RunAsync(userId, async (services, recorders) =>
                {
                    var task = await services.GetService<ITaskRepository>().FindByAsync(taskId);
                    recorders.Add(await services.GetService<ILockTaskService>().LockAsync(task));
                    return task;
                });
                // Read in its own scope after the lock step has saved. The returned collection is
                // kept and printed at the end, after the unlock.
                var locks = await host.ReadAsync(userId, services =>
                    services.GetService<ILockRepository>().ResolveLockInfoCollectionAsync(new AggregateRoot[] { lockedBy }));

                // Releases the lock in a later step, so the final read can show the difference.
                await host.RunAsync(userId, async (services, recorders) =>
                {
                    var task = await services.GetService<ITaskRepository>().FindByAsync(taskId);
                    recorders.Add(await services.GetService<IUnlockTaskService>().UnlockAsync(task));
                    return task;
                });

                await host.RunAsync(userId, async (services, recorders) =>
                {
                    // Loads the task's activity feed by task id. The comment service may add the
                    // user as a follower, and only in that case is the feed updated.
                    var feed = await services.GetService<ITaskActivityRepository>().FindBySourceAsync(taskId);
                    var response = await services.GetService<ICreateTaskCommentService>()
                        .CreateCommentAsync(feed, new CommentReplyInfo(EntityId.NextId(), new Content("Design starts in February."), userId, host.Zone));
                    services.GetService<ITaskCommentRepository>().Create(response.Comment);
                    if (response.FollowerAdded)
                        services.GetService<ITaskActivityRepository>().Update(feed);

                    // Both the comment and the feed are recorded, even when the feed is unchanged,
                    // so events from each are dispatched.
                    recorders.Add(response.Comment);
                    recorders.Add(feed);
                    return response.Comment.Id;
                });

                // ReadAsync still goes through RunAsync, so context events are dispatched and a
                // save runs, though nothing here changes data.
                await host.ReadAsync(userId, async services =>
                {
                    var proposal = await services.GetService<IProposalRepository>().FindByAsync(proposalId);
                    Console.WriteLine($"Proposal  {proposal.Name.Name} v{proposal.Name.Version}: {proposal.Period.StartDate:yyyy-MM-dd} .. {proposal.Period.EndDate:yyyy-MM-dd}");

                    var pbs = await services.GetService<IProposalBreakdownStructureRepository>().FindAllAsync(proposalId);
                    foreach (var element in pbs)
                        Console.WriteLine($"PBS       {element.Name.Value}");

                    var task = await services.GetService<ITaskRepository>().FindByAsync(taskId);
                    Console.WriteLine($"Task      {task.Name.Value}: offset {task.Duration.Offset.Value}, {task.Duration.Value.Value} months");

                    var alias = (await services.GetService<IResourceAliasRepository>().FindByPBSAsync(pbsId)).Single();
                    var estimate = (await services.GetService<IResourceEstimateRepository>().FindByTaskAsync(taskId)).Single();
                    var curves = await services.GetService<ICurveLibraryRepository>().FindByProposalAsync(proposalId);
                    // The spread is computed in memory: the estimate's spread info is weighed with
                    // a snapshot of the proposal's curves, giving one value per position, which
                    // are then counted and listed.
                    var spreadInfo = await services.GetService<ISpreadCalculationInfoService>().GetSpreadCalculationInfo(estimate);
                    var spread = new SpreadResourceService(new DefaultCurveWeightService(curves.GetSnapshot())).GetSpreadDistribution(spreadInfo);
                    Console.WriteLine($"Estimate  {alias.Name.Value}: {estimate.Amount} over {spread.Count} months: " +
                        string.Join(" ", spread.Select(v => $"[{v.Position}]{v.Value}")));

                    // Lists who held the lock according to the earlier read, then resolves locks
                    // on the task again; an empty result prints released.
                    Console.WriteLine($"Lock      taken by {string.Join(", ", locks.Locks.Select(l => l.UserName.Value))}, now " +
                        ((await services.GetService<ILockRepository>().ResolveLockInfoCollectionAsync(new AggregateRoot[] { task })).Any() ? "locked" : "released"));

                    var feed = await services.GetService<ITaskActivityRepository>().FindBySourceAsync(taskId);
                    foreach (var comment in await services.GetService<ITaskCommentRepository>().FindByActivityAsync(feed.Id))
                        Console.WriteLine($"Comment   {comment.Collaborator.Name.Value}: {comment.Content}");
                    // Activity entries are sorted by timestamp, so they print in the order they
                    // were recorded.
                    foreach (var info in (await services.GetService<ITaskEventInfoRepository>().FindByActivityAsync(feed.Id)).OrderBy(i => i.Timestamp.ToDateTimeOffset()))
                        Console.WriteLine($"Activity  {info.Data.Type} by {info.User.Name.Value}");

                    return 0;
                });
            }

            // Reached only when every step succeeded.
            return 0;
        }
    }
}
