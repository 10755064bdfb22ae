/*
 * Checks that AddPersistence with a MySql connection configuration registers MySqlDbContext as the
 * EstimatorDatabaseContext and provides an IRepositoryContext. It also checks that every
 * repository interface it registers resolves in a scope.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Persistence.Configuration;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.Tests
{
    public sealed class PersistenceRegistrationTests
    {
        [Fact]
        public void MySql_registration_gives_its_context_and_every_registered_repository_resolves()
        {
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["Data:DefaultConnection:DatabaseType"] = "MySql",
                    ["Data:DefaultConnection:ConnectionString"] = DatabaseFixture.Server + ";database=estimator"
                })
                .Build();
            var services = new ServiceCollection();
            services.AddPersistence(configuration);

            // Project service types named ...Repository. Open generic definitions are skipped
            // because they cannot be resolved directly, and Distinct drops types registered more
            // than once.
            var repositories = services
                .Select(d => d.ServiceType)
                .Where(t => t.Namespace.StartsWith("VALNOTEC") && !t.IsGenericTypeDefinition && t.Name.EndsWith("Repository"))
                .Distinct()
                .ToList();
            using var provider = services.BuildServiceProvider();
            using var scope = provider.CreateScope();

            Assert.IsType<MySqlDbContext>(scope.ServiceProvider.GetRequiredService<EstimatorDatabaseContext>());
            Assert.NotNull(scope.ServiceProvider.GetRequiredService<IRepositoryContext>());
            // Guards against the filter matching nothing, which would let Assert.All pass
            // vacuously; the count is the failure message.
            Assert.True(repositories.Count > 50, repositories.Count.ToString());
            Assert.All(repositories, type => Assert.NotNull(scope.ServiceProvider.GetRequiredService(type)));
        }
    }
}
