/*
 * Registers SQL Server-backed EF Core services in a dependency injection container, or builds a
 * context straight from a connection string. ConfigureSqlServer validates both arguments and
 * registers SqlServerDbContext. It then lets SqlServerConfiguration add its registrations for the
 * same connection.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer
{
	using Microsoft.EntityFrameworkCore;
	using Microsoft.Extensions.DependencyInjection;
	public static class ServiceCollectionExtensions
	{
		public static void ConfigureSqlServer(this IServiceCollection services, string connection)
		{
			if (services == null )
			{
				throw new ArgumentNullException(nameof(services));
			}
			if (string.IsNullOrEmpty(connection))
			{
				throw new ArgumentException(nameof(connection));
			}
			services
				.AddEntityFrameworkSqlServer()
				.AddDbContext<SqlServerDbContext>(options =>
				{
					options
						.UseSqlServer(connection, sqlOptions =>
						{
							// Retries failed operations up to three times, capping each retry
							// delay at 30 ms; null adds no extra SQL error numbers to retry.
							sqlOptions.EnableRetryOnFailure(3, TimeSpan.FromMilliseconds(30), null);
						});
				});
			SqlServerConfiguration.Factory.Create().Configure(services, connection);
		}
		public static SqlServerDbContext CreateSqlServerDbContext(this string connection)
		{
			var optionsBuilder =
				new DbContextOptionsBuilder<SqlServerDbContext>();
				optionsBuilder
						.UseSqlServer(connection);
			return new SqlServerDbContext( optionsBuilder.Options);
		}
	}
}
