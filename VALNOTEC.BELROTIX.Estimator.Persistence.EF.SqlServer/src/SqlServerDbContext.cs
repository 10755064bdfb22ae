/*
 * Binds the shared estimator context to SQL Server: one constructor takes typed SQL Server
 * options, and GetMapping gives the base class the SQL Server mapping strategy.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping.SqlServer;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer
{
	public sealed class SqlServerDbContext : EstimatorDatabaseContext
	{
		public SqlServerDbContext() : base() { }

		public SqlServerDbContext(DbContextOptions<SqlServerDbContext> options) : base(options) { }


		protected override IMappingStrategy GetMapping() => new SqlServerMappingStrategy();
	}
}
