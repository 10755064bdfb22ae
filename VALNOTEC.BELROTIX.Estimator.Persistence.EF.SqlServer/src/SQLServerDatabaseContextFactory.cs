/*
 * Lets EF Core design-time tools build a SqlServerDbContext by handing the process's current
 * directory and a UseSqlServer options callback to the shared context creator.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using System.IO;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer
{
	public class SQLServerDatabaseContextFactory : IDesignTimeDbContextFactory<SqlServerDbContext>
	{
		public SqlServerDbContext CreateDbContext(string[] args)
		{
			return DatabaseContextCreator<SqlServerDbContext>.Create(
				Directory.GetCurrentDirectory(),
				(o, cs) => o.UseSqlServer(cs));
		}
	}
}
