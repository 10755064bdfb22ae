using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql
{
	public sealed class MySqlConfiguration : DefaultEntityFrameworkConfiguration
	{
		/// <summary>
		/// Resolves the base context, and the unit of work it is, to the MariaDB/MySQL context
		/// registered by AddDbContext.
		/// </summary>
		protected override void AddRepositoryContext(IServiceCollection services)
		{
			services.AddTransient<EstimatorDatabaseContext>(s => s.GetRequiredService<MySqlDbContext>());
			services.AddTransient<IRepositoryContext>(s => s.GetRequiredService<MySqlDbContext>());
		}

		public MySqlConfiguration() { }

		public static class Factory
		{
			public static MySqlConfiguration Create() => new MySqlConfiguration();
		}

	}
}
