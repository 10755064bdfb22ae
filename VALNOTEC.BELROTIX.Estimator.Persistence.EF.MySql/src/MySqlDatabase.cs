using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql
{
	/// <summary>
	/// Creates the Estimator database on MariaDB/MySQL: the schema from the model, its initial
	/// data, then the stored procedures of StoredProcedures.sql.
	/// </summary>
	public static class MySqlDatabase
	{
		private const string StoredProceduresResource = "VALNOTEC.BELROTIX.Estimator.Persistence.EF.MySql.StoredProcedures.sql";

		/// <summary>
		/// Creates the database of the registered context with its initial data when it does not
		/// exist; the stored procedures are (re)installed either way. True when the database was
		/// created.
		/// </summary>
		public static bool EnsureMySqlDatabaseCreated(this IServiceProvider provider)
		{
			using (var scope = provider.CreateScope())
			{
				return scope.ServiceProvider.GetRequiredService<MySqlDbContext>().EnsureDatabaseCreated();
			}
		}

		public static bool EnsureDatabaseCreated(this MySqlDbContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			bool created = context.Database.EnsureCreated();
			if (created)
			{
				context.AddInitialData();
			}

			foreach (var statement in GetStoredProcedureStatements())
			{
				context.Database.ExecuteSqlRaw(statement);
			}

			return created;
		}

		/// <summary>
		/// The statements of StoredProcedures.sql, split as the mariadb client splits them: at the
		/// current delimiter, which a DELIMITER line changes.
		/// </summary>
		public static IEnumerable<string> GetStoredProcedureStatements()
		{
			var statements = new List<string>();
			var delimiter = ";";
			var statement = new StringBuilder();

			using (var stream = typeof(MySqlDatabase).Assembly.GetManifestResourceStream(StoredProceduresResource))
			using (var reader = new StreamReader(stream))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					var trimmed = line.Trim();
					if (statement.Length == 0 && (trimmed.Length == 0 || trimmed.StartsWith("--")))
						continue;

					if (trimmed.StartsWith("DELIMITER ", StringComparison.OrdinalIgnoreCase))
					{
						delimiter = trimmed.Substring("DELIMITER ".Length).Trim();
						continue;
					}

					if (trimmed.EndsWith(delimiter))
					{
						statement.AppendLine(line.Substring(0, line.LastIndexOf(delimiter)));
						statements.Add(statement.ToString());
						statement.Clear();
					}
					else
					{
						statement.AppendLine(line);
					}
				}
			}

			if (statement.ToString().Trim().Length > 0)
				statements.Add(statement.ToString());

			return statements;
		}
	}
}
