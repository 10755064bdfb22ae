/*
 * Fills a fresh, uniquely named Estimator database through the domain services rather than raw
 * rows. The constructor registers persistence and the domain over an in-memory configuration,
 * creates the schema and seeds the system rows. CreateProposalAsync runs one RunAsync unit per
 * aggregate: a user and role on the first call only, then the proposal, its libraries and direct
 * rate table, an element, a task, and a resource alias and resource estimate per estimate. Later
 * units read earlier aggregates back by the ids returned before, because each unit has its own
 * scope. Dispose drops the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Configuration;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Persistence.Configuration;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Reports.WebApi.Tests
{
    /// <summary>
    /// An Estimator database of its own on the MariaDB server (127.0.0.1:3306), created from the model, and the
    /// persistence and domain registered over it as an Estimator host registers them: each call runs in its own
    /// scope as one user (the domain's services, then dispatch of what they recorded, then save).
    /// </summary>
    public sealed class EstimatorDatabase : IDisposable
    {
        /// <summary>
        /// The root provider that owns all registrations; seeding, each RunAsync and Dispose each
        /// create their own scope from it, and Dispose disposes it last.
        /// </summary>
        private readonly ServiceProvider provider;
        /// <summary>
        /// One session id for the whole instance, passed each time a domain context is set for the
        /// user.
        /// </summary>
        private readonly EntityId session = EntityId.NextId();
        /// <summary>
        /// Stays null until the first CreateProposalAsync call; while it is null, RunAsync sets no
        /// domain context.
        /// </summary>
        private EntityId user;

        public EstimatorDatabase()
        {
            // The "N" Guid format has no hyphens, so the twelve-character suffix is hex digits
            // only; each instance therefore gets its own database name.
            Configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["Data:DefaultConnection:DatabaseType"] = "MySql",
                    ["Data:DefaultConnection:ConnectionString"] =
                        "Server=127.0.0.1;Database=estimator_webapi_" + Guid.NewGuid().ToString("N").Substring(0, 12) + ";Uid=estimator;Pwd=estimator"
                })
                .Build();

            var services = new ServiceCollection();
            // Persistence is registered before the domain, both from the same configuration, to
            // build one provider.
            services.AddPersistence(Configuration);
            services.AddDomain();
            provider = services.BuildServiceProvider();

            // The database must exist before seeding, because the seed rows are written through
            // the EF context into its tables.
            provider.EnsureMySqlDatabaseCreated();
            SeedSystemRows();
        }

        /// <summary>Data:DefaultConnection of this database.</summary>
        public IConfiguration Configuration { get; }

        /// <summary>
        /// The one-row system tables the domain's handlers read, as the database setup leaves them; rows already
        /// there are kept.
        /// </summary>
        private void SeedSystemRows()
        {
            using (var scope = provider.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<EstimatorDatabaseContext>();
                // Each system table is checked before a row is added, so a database that already
                // holds these rows gets no duplicates.
                if (!context.ReportDefaultsSet.Any())
                    context.ReportDefaultsSet.Add(new ReportDefaultsData { Id = Guid.NewGuid(), Settings = "{\"ReportFooter\":\"\",\"HeadLines\":[\"\",\"\",\"\",\"\"]}" });
                if (!context.CompanyDataSet.Any())
                    context.CompanyDataSet.Add(new CompanyData { Id = Guid.NewGuid(), CompanyName = "Company" });
                // The activity feed row is matched by the repository's fixed FeedId, which serves
                // as both its id and its source.
                if (!context.SystemActivitySet.Any(a => a.Id == SystemActivityRepository.FeedId.Value))
                    context.SystemActivitySet.Add(new SystemActivityFeedData { Id = SystemActivityRepository.FeedId.Value, Source = SystemActivityRepository.FeedId.Value });
                // One SaveChanges writes whatever was added; if every row was already present,
                // nothing is written.
                context.SaveChanges();
            }
        }

        /// <summary>
        /// A proposal from January to June 2027 with one element (WBS 1) holding one task (January to March) that
        /// estimates each resource given (name, hours) in its first month.
        /// </summary>
        public async Task<Guid> CreateProposalAsync(string name, string task, string taskDescription, params (string Resource, double Hours)[] estimates)
        {
            // The user is created on the first call and reused afterwards; since user is still
            // null during that RunAsync, the role and user are created with no domain context.
            user = user ?? await CreateUserAsync();

            // Each step is a separate RunAsync, so its events are dispatched and its changes saved
            // before the next step reads them back by id.
            var proposal = await RunAsync(async (services, recorders) =>
            {
                var created = await services.GetRequiredService<ICreateProposalWithPeriodService>().CreateAsync(
                    new ProposalName(name, "1"), new StandardText("Proposal " + name),
                    new Period(new DateTime(2027, 1, 1), new DateTime(2027, 6, 30), TimeUnit.Month), new DateTime(2027, 6, 30),
                    Timescale.Month, FiscalStartMonth.JanThruDec, FiscalYearDefinition.FirstMonth, TimeUnit.Month);
                services.GetRequiredService<IProposalRepository>().Create(created);

                recorders.Add(created);
                return created.Id;
            });

            // The libraries and the direct rate table, brought into the proposal as a library sync brings them: the
            // resources at 100 an hour.
            await RunAsync(async (services, recorders) =>
            {
                // The proposal's current libraries are loaded as the sync's working set;
                // DirectRateTable is not loaded and is read from current after Sync has set it.
                var current = new SyncCurrentData
                {
                    ResourceLibrary = await services.GetRequiredService<IResourceLibraryRepository>().FindByProposalAsync(proposal),
                    IndirectPoolLibrary = await services.GetRequiredService<IIndirectPoolLibraryRepository>().FindByProposalAsync(proposal),
                    RateBandLibrary = await services.GetRequiredService<IRateBandLibraryRepository>().FindByProposalAsync(proposal),
                    DestinationLibrary = await services.GetRequiredService<IDestinationLibraryRepository>().FindByProposalAsync(proposal),
                    TravelExpenseLibrary = await services.GetRequiredService<ITravelExpenseLibraryRepository>().FindByProposalAsync(proposal),
                    AccountingCalendarLibrary = await services.GetRequiredService<IAccountingCalendarLibraryRepository>().FindByProposalAsync(proposal),
                    CurveLibrary = await services.GetRequiredService<ICurveLibraryRepository>().FindByProposalAsync(proposal),
                    ResourceFieldLibrary = await services.GetRequiredService<IResourceFieldLibraryRepository>().FindByProposalAsync(proposal)
                };
                // The rate table is named, described and given an indirect rate table whose asset
                // table name is empty; its elements are added next, one per estimate.
                var directRates = new DirectRateTableSyncDTO
                {
                    Name = new StandardName("Direct rates"),
                    Description = new StandardText("Direct rates"),
                    IndirectRateTable = new IndirectRateTableSyncDTO
                    {
                        Name = new StandardName("Burdens"), Description = new StandardText("Burdens"), Timescale = new StandardName("Year"), AssetTableName = new OptionalName(null)
                    }
                };
                // Each estimated resource gets one Labor element in Hours with a default rate of
                // 100 and no dated rates; two estimates give two elements.
                foreach (var estimate in estimates)
                    directRates.Elements.Add(Rate(estimate.Resource, "Labor", "Hours", 100));

                // The sync source carries the rate table together with empty calendar, curve and
                // resource field arrays.
                SyncDataStrategies.Create(SyncDataStrategyType.All, services).Sync(proposal, new SyncSourceData
                {
                    DirectRateTable = directRates,
                    AccountingCalendars = new AccountingCalendarSyncDTO[0],
                    Curves = new CurveSyncDTO[0],
                    ResourceFields = new ResourceFieldSyncDTO[0]
                }, current);

                // Every library is updated whether or not the sync changed it, and the rate table,
                // new to the proposal, is created.
                services.GetRequiredService<IResourceLibraryRepository>().Update(current.ResourceLibrary);
                services.GetRequiredService<IIndirectPoolLibraryRepository>().Update(current.IndirectPoolLibrary);
                services.GetRequiredService<IRateBandLibraryRepository>().Update(current.RateBandLibrary);
                services.GetRequiredService<IDestinationLibraryRepository>().Update(current.DestinationLibrary);
                services.GetRequiredService<ITravelExpenseLibraryRepository>().Update(current.TravelExpenseLibrary);
                services.GetRequiredService<IAccountingCalendarLibraryRepository>().Update(current.AccountingCalendarLibrary);
                services.GetRequiredService<ICurveLibraryRepository>().Update(current.CurveLibrary);
                services.GetRequiredService<IResourceFieldLibraryRepository>().Update(current.ResourceFieldLibrary);
                services.GetRequiredService<IDirectRateTableRepository>().Create(current.DirectRateTable);

                // All nine aggregates touched by the sync are recorded, so any events raised on
                // them are dispatched before the save.
                recorders.AddRange(new IDomainEventRecorder[]
                {
                    current.ResourceLibrary, current.IndirectPoolLibrary, current.RateBandLibrary, current.DestinationLibrary, current.TravelExpenseLibrary,
                    current.AccountingCalendarLibrary, current.CurveLibrary, current.ResourceFieldLibrary, current.DirectRateTable
                });
                // The value is not used; it exists only to give RunAsync its type argument.
                return true;
            });

            var pbs = await RunAsync(async (services, recorders) =>
            {
                // The element is named "1" and is created under the proposal's Guid.
                var created = await services.GetRequiredService<ICreateProposalBreakdownStructureService>()
                    .CreateAsync(Guid.NewGuid(), proposal.Value, new ElementName("1"), true);
                await services.GetRequiredService<IProposalBreakdownStructureRepository>().CreateAsync(created);

                recorders.Add(created);
                return created.Id;
            });

            var taskId = await RunAsync(async (services, recorders) =>
            {
                // The task service takes the proposal and element aggregates, read again in this
                // scope by the ids returned from earlier steps.
                var created = await services.GetRequiredService<ICreateTaskService>().CreateAsync(EntityId.NextId(),
                    new TaskAggregateInfo(await services.GetRequiredService<IProposalRepository>().FindByAsync(proposal),
                        await services.GetRequiredService<IProposalBreakdownStructureRepository>().FindByAsync(pbs)),
                    new CreateTaskInfo(new StandardName(task), new Period(new DateTime(2027, 1, 1), new DateTime(2027, 3, 31), TimeUnit.Month)));
                // The description is set on the created task before it is stored.
                created.Update(new StandardText(taskDescription));
                await services.GetRequiredService<ITaskRepository>().CreateAsync(created);

                recorders.Add(created);
                return created.Id;
            });

            // Each estimate takes two units: the alias has to be saved before the estimate unit
            // reads it back by id.
            foreach (var estimate in estimates)
            {
                var alias = await RunAsync(async (services, recorders) =>
                {
                    var library = await services.GetRequiredService<IResourceLibraryRepository>().FindByProposalAsync(proposal);
                    // GetResourceInfo finds by name the resource that the sync added. This works
                    // because every estimate's resource was put into the rate table by the loop
                    // above. The pool, band and calendar infos are empty, and the two remaining
                    // arguments are null.
                    var identity = ResourceIdentity.Factory.Create(library.GetResourceInfo(new StandardName(estimate.Resource)), IndirectPoolInfo.Empty,
                        RateBandInfo.Empty, null, null, AccountingCalendarInfo.Empty);
                    var created = await services.GetRequiredService<ICreateResourceAliasService>().CreateAsync(EntityId.NextId(),
                        new ResourceAliasAggregateInfo(await services.GetRequiredService<IProposalRepository>().FindByAsync(proposal),
                            await services.GetRequiredService<IProposalBreakdownStructureRepository>().FindByAsync(pbs)),
                        new StandardName(estimate.Resource), identity, ResourceAliasType.Direct);
                    await services.GetRequiredService<IResourceAliasRepository>().CreateAsync(created);

                    recorders.Add(created);
                    return created.Id;
                });

                await RunAsync(async (services, recorders) =>
                {
                    // The estimate joins the element, the task and the alias, each read back by id
                    // in this scope, and is given the estimate's hours.
                    var created = await services.GetRequiredService<ICreateResourceEstimateService>().CreateAsync(new ResourceEstimateAggregateInfo(
                        await services.GetRequiredService<IProposalBreakdownStructureRepository>().FindByAsync(pbs),
                        await services.GetRequiredService<ITaskRepository>().FindByAsync(taskId),
                        await services.GetRequiredService<IResourceAliasRepository>().FindByAsync(alias),
                        false), 0, estimate.Hours);
                    await services.GetRequiredService<IResourceEstimateRepository>().CreateAsync(created);

                    recorders.Add(created);
                    return true;
                });
            }

            // The raw Guid is returned rather than the EntityId.
            return proposal.Value;
        }

        /// <summary>
        /// Builds one rate element with no class, pool, band, calendar or resource fields and a
        /// single default rate with no dated rates.
        /// </summary>
        private static DirectRateElementSyncDTO Rate(string resource, string type, string rateType, double rate) => new DirectRateElementSyncDTO
        {
            Resource = new StandardName(resource),
            Description = new StandardText(resource),
            ResourceType = new StandardName(type),
            ResourceClass = new OptionalName(null),
            RateType = new StandardName(rateType),
            IndirectPool = new OptionalName(null),
            RateBand = new OptionalName(null),
            AccountingCalendar = new OptionalName(null),
            ResourceFields = new Dictionary<string, string>(),
            RateInfo = new RateInfoSyncDTO { DefaultRate = rate, Rates = new Dictionary<DateTime, RateInfoValueSyncDTO>() }
        };

        /// <summary>
        /// A security role and a user in it, set up with no user in context (as the first user is).
        /// </summary>
        private Task<EntityId> CreateUserAsync() =>
            RunAsync(async (services, recorders) =>
            {
                // The role is created first because the new user is assigned to it by role.Id in
                // the same unit, before either is saved.
                var role = await services.GetRequiredService<ICreateSecurityRoleService>().CreateAsync(new StandardName("Estimators"), new StandardText("Estimators"));
                services.GetRequiredService<ISecurityRoleRepository>().Create(role);
                var created = await services.GetRequiredService<ICreateBELROTIXUserService>()
                    .CreateAsync(new EmailAddress("estimator@example.com"), new StandardName("Estimator"), Password.Create("Secret#2026"), role.Id, false);
                services.GetRequiredService<IUserRepository>().Create(created);

                // Both the role and the user are recorded, so their events are dispatched in this
                // unit.
                recorders.Add(role);
                recorders.Add(created);
                return created.Id;
            });

        /// <summary>
        /// Runs one unit of work in a new scope: set the domain context if a user exists, let call
        /// create and record aggregates, add the context itself, dispatch the recorded events, then
        /// save all changes once. An exception from call or from dispatch leaves the unit without
        /// saving.
        /// </summary>
        private async Task<T> RunAsync<T>(Func<IServiceProvider, List<IDomainEventRecorder>, Task<T>> call)
        {
            using (var scope = provider.CreateScope())
            {
                var services = scope.ServiceProvider;
                var dispatcher = services.GetRequiredService<IDomainDispatcher>();
                // With no user yet, no context is set, which is why Context is checked for null
                // below instead of being assumed.
                if (user != null)
                    await dispatcher.UseDomainContextAsync(services, session, user, new ZoneInfo("UTC"));

                var recorders = new List<IDomainEventRecorder>();
                var result = await call(services, recorders);
                // The domain context is recorded as well, so any events it holds are dispatched
                // with the aggregates' events.
                if (dispatcher.Context != null)
                    recorders.Add(dispatcher.Context);

                await dispatcher.DispatchEventRecordersAsync(services, recorders.ToArray());
                await services.GetRequiredService<IRepositoryContext>().SaveAllChangesAsync();
                return result;
            }
        }

        public void Dispose()
        {
            using (var scope = provider.CreateScope())
            {
                // The database is dropped through the MySQL context in its own scope, before the
                // provider that scope depends on is disposed.
                scope.ServiceProvider.GetRequiredService<MySqlDbContext>().Database.EnsureDeleted();
            }
            provider.Dispose();
        }
    }
}
