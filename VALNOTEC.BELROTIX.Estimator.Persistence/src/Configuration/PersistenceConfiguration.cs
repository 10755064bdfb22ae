/*
 * Registers database settings from configuration, then uses the bound database type to choose
 * which provider registration to run. The options are bound first and exposed as a plain
 * singleton. They are then read back through a temporary service provider, so SQL Server or MySQL
 * can be chosen while services are still being registered.
 */
using VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.Configuration
{
    public static class PersistenceConfiguration
    {
        public static void AddPersistence(this IServiceCollection services, IConfiguration configuration)
        {
            // Binds the options from the "Data:DefaultConnection" section.
            services.Configure<DatabaseOptions>(configuration.GetSection("Data:DefaultConnection"));

            // Exposes the bound value directly, so the temporary provider below can resolve
            // DatabaseOptions without going through IOptions.
            services.AddSingleton<DatabaseOptions>((resolver) => resolver.GetRequiredService<IOptions<DatabaseOptions>>().Value);

            // Builds a temporary provider so the bound options can be read during registration.
            DatabaseOptions databaseOptions = services.BuildServiceProvider().GetRequiredService<DatabaseOptions>();

            // Registers nothing for any other database type.
            if (databaseOptions.DatabaseType == DatabaseType.SqlServer)
            {
                // Only the connection string is passed on to the provider setup.
                services.ConfigureSqlServer(databaseOptions.ConnectionString);
            }
            else if (databaseOptions.DatabaseType == DatabaseType.MySql)
            {
                services.ConfigureMySql(databaseOptions.ConnectionString);
            }
        }
    }
}
