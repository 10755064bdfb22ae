/*
 * Supplies the SQL Server variant of the default EF configuration, registering
 * EstimatorDatabaseContext as transient and resolving it from the container's SqlServerDbContext
 * registration.
 */
using Microsoft.Extensions.DependencyInjection;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer
{
	public sealed class SqlServerConfiguration : DefaultEntityFrameworkConfiguration
	{
		protected override void AddRepositoryContext(IServiceCollection services)
				=> services.AddTransient<EstimatorDatabaseContext>(s => s.GetService<SqlServerDbContext>());
		public SqlServerConfiguration() { }

		public static class Factory
		{
			public static SqlServerConfiguration Create() => new SqlServerConfiguration();
		}

	}
}
