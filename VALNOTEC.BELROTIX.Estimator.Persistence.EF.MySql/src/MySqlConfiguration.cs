using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql
{
	public sealed class MySqlConfiguration : DefaultEntityFrameworkConfiguration
	{
		/// <summary>
		/// Resolves the base context to the MariaDB/MySQL context registered by AddDbContext.
		/// </summary>
		protected override void AddRepositoryContext(IServiceCollection services)
			=> services.AddTransient<EstimatorDatabaseContext>(s => s.GetRequiredService<MySqlDbContext>());

		public MySqlConfiguration() { }

		public static class Factory
		{
			public static MySqlConfiguration Create() => new MySqlConfiguration();
		}

	}
}
