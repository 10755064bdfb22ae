using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions;
using VALNOTEC.BELROTIX.Estimator.Domain.Configuration;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Persistence;
using VALNOTEC.BELROTIX.Estimator.Persistence.Configuration;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Example
{
    /// <summary>
    /// The domain as a host runs it: persistence and domain registered on one container, and each
    /// call in its own scope with the caller's context on the dispatcher: run the services,
    /// dispatch what the aggregates (and the context) recorded, then save; nothing is saved when
    /// the call fails, but the rows of a copy, which its stored procedure writes when it runs.
    /// </summary>
    public sealed class EstimatorHost : IDisposable
    {
        private readonly ServiceProvider provider;

        public EstimatorHost(IConfiguration configuration)
        {
            var services = new ServiceCollection();
            services.AddPersistence(configuration);
            services.AddDomain();
            this.provider = services.BuildServiceProvider();

            if (this.provider.GetRequiredService<DatabaseOptions>().DatabaseType == DatabaseType.MySql)
                this.provider.EnsureMySqlDatabaseCreated();
        }

        public EntityId Session { get; } = EntityId.NextId();

        public ZoneInfo Zone { get; } = new ZoneInfo("UTC");

        /// <summary>
        /// Runs one call as the given user; with no user (setting up the first one) the
        /// dispatcher has no context.
        /// </summary>
        public async Task<T> RunAsync<T>(EntityId user, Func<IServiceProvider, List<IDomainEventRecorder>, Task<T>> call)
        {
            using (var scope = this.provider.CreateScope())
            {
                var services = scope.ServiceProvider;
                var dispatcher = services.GetRequiredService<IDomainDispatcher>();
                var repositoryContext = services.GetRequiredService<IRepositoryContext>();

                if (user != null)
                    await dispatcher.UseDomainContextAsync(services, Session, user, Zone);

                var recorders = new List<IDomainEventRecorder>();
                try
                {
                    var result = await call(services, recorders);

                    await dispatcher.DispatchEventRecordersAsync(services, recorders.ToArray());

                    // What the services and handlers recorded on the context, handlers adding to it
                    // as they run.
                    for (var done = 0; dispatcher.Context != null && dispatcher.Context.GetEvents().Count() > done;)
                    {
                        var pending = dispatcher.Context.GetEvents().Skip(done).ToArray();
                        done += pending.Length;
                        foreach (var @event in pending)
                            await dispatcher.DispatchAsync(@event, services);
                    }
                    await repositoryContext.SaveAllChangesAsync();

                    return result;
                }
                catch
                {
                    repositoryContext.DiscardAllChanges();
                    throw;
                }
            }
        }

        public Task<T> ReadAsync<T>(EntityId user, Func<IServiceProvider, Task<T>> read) =>
            RunAsync(user, (services, recorders) => read(services));

        public void Dispose() => this.provider.Dispose();
    }
}
