using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping.MySql;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql
{
	public sealed class MySqlDbContext : EstimatorDatabaseContext
	{
		public MySqlDbContext(DbContextOptions<MySqlDbContext> options) : base(options) { }


		/// <summary>
		/// Each context instance gets its own new mapping strategy.
		/// </summary>
		protected override IMappingStrategy GetMapping() => new MySqlMappingStrategy();
	}
}
