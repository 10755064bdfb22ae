using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Configuration;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.Configuration;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.Tests
{
    /// <summary>
    /// One MariaDB database for the test run (estimator_test_...), registered as a program does:
    /// configuration Data:DefaultConnection, AddPersistence, AddDomain; created from the model with
    /// its stored procedures, and dropped at the end.
    /// </summary>
    public sealed class DatabaseFixture : IAsyncLifetime
    {
        public const string Server = "server=127.0.0.1;port=3306;user=estimator;password=estimator";

        public string DatabaseName { get; } = "estimator_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public ServiceProvider Provider { get; private set; }

        public EntityId UserId { get; } = new EntityId(Guid.NewGuid());

        public async Task InitializeAsync()
        {
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["Data:DefaultConnection:DatabaseType"] = "MySql",
                    ["Data:DefaultConnection:ConnectionString"] = Server + ";database=" + DatabaseName
                })
                .Build();

            var services = new ServiceCollection();
            services.AddPersistence(configuration);
            services.AddDomain();
            Provider = services.BuildServiceProvider();

            Provider.EnsureMySqlDatabaseCreated();

            // The user every edit is made by, with its role and taggable user.
            var role = SecurityRole.Factory.CreateFrom(new SecurityRoleSnapshot
            {
                Id = Guid.NewGuid(),
                Name = "Estimators",
                Description = "Estimating staff",
                PermissionsInfo = new SecurityRoleSnapshot.PermissionInfoSnapshot[0]
            });
            RoleId = role.Id;
            await InScopeAsync(provider =>
            {
                provider.GetRequiredService<ISecurityRoleRepository>().Create(role);
                return Task.CompletedTask;
            }, null);
            await CreateUserAsync(UserId, "Estimator");
        }

        public EntityId RoleId { get; private set; }

        /// <summary>
        /// A user of the estimators role, with its taggable user.
        /// </summary>
        public Task CreateUserAsync(EntityId id, string name)
        {
            return InScopeAsync(provider =>
            {
                provider.GetRequiredService<IUserRepository>().Create(User.Factory.Create(id,
                    new EmailAddress(name.ToLowerInvariant() + "@example.com"), new StandardName(name), Password.Create("Secret#2024"), RoleId, false));
                provider.GetRequiredService<ITaggableUserRepository>().Create(TaggableUser.Factory.Create(new EntityId(Guid.NewGuid()), id));
                return Task.CompletedTask;
            }, null);
        }

        /// <summary>
        /// Runs the action in a scope of its own, as one request of a host: the user's context is
        /// set on the dispatcher, and the changes are saved through the unit of work at the end.
        /// </summary>
        public Task InScopeAsync(Func<IServiceProvider, Task> action) => InScopeAsync(action, UserId);

        /// <summary>
        /// The same for the given user (none: no user context).
        /// </summary>
        public async Task InScopeAsync(Func<IServiceProvider, Task> action, EntityId user)
        {
            using (var scope = Provider.CreateScope())
            {
                var provider = scope.ServiceProvider;
                if (user != null)
                {
                    await provider.GetRequiredService<IDomainDispatcher>()
                        .UseDomainContextAsync(provider, new EntityId(Guid.NewGuid()), user, new ZoneInfo("UTC"));
                }

                await action(provider);
                await provider.GetRequiredService<IRepositoryContext>().SaveAllChangesAsync();
            }
        }

        public async Task<T> ReadAsync<T>(Func<IServiceProvider, Task<T>> read)
        {
            T result = default;
            await InScopeAsync(async provider => { result = await read(provider); });
            return result;
        }

        public async Task DisposeAsync()
        {
            using (var scope = Provider.CreateScope())
            {
                await scope.ServiceProvider.GetRequiredService<EstimatorDatabaseContext>().Database.EnsureDeletedAsync();
            }

            await Provider.DisposeAsync();
        }
    }

    [CollectionDefinition("Database")]
    public sealed class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
