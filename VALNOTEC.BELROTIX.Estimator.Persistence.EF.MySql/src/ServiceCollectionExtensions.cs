using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql
{
	using Microsoft.EntityFrameworkCore;
	using Microsoft.Extensions.DependencyInjection;
	public static class ServiceCollectionExtensions
	{
		/// <summary>
		/// The MariaDB release the Estimator database runs on.
		/// </summary>
		public static readonly ServerVersion ServerVersion = new MariaDbServerVersion(new Version(10, 11));

		public static void ConfigureMySql(this IServiceCollection services, string connection)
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
				.AddEntityFrameworkMySql()
				.AddDbContext<MySqlDbContext>(options =>
				{
					options
						.UseMySql(connection, ServerVersion, mySqlOptions =>
						{
							// Retries a failed connection up to 3 times, waiting at most 30 ms
							// between tries; null keeps the default set of transient errors.
							mySqlOptions.EnableRetryOnFailure(3, TimeSpan.FromMilliseconds(30), null);
						});
				});
			// Runs after AddDbContext so the base-context mapping can resolve MySqlDbContext.
			MySqlConfiguration.Factory.Create().Configure(services, connection);
		}
	}
}
