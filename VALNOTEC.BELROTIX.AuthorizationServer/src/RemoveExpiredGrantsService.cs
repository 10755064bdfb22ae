/*
 * Deletes expired persisted grants in the database and returns the row count. A grant is expired
 * when the CreationTime in its JSON Data plus Lifetime seconds is at or before the current UTC
 * time. MySQL gets its own statement; any other provider gets the SQL Server form.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public class RemoveExpiredGrantsService : IRemoveExpiredGrantsService
    {
        private readonly EstimatorDatabaseContext context;

        public RemoveExpiredGrantsService(
            EstimatorDatabaseContext context)
        {
            this.context = context;
        }

        public async Task<int> RemoveExpiredGrants()
        {
            if (this.context.Database.IsMySql())
            {
                // The same rule on MariaDB, with the current UTC time passed as a parameter.
                return await this.context.Database.ExecuteSqlRawAsync(
                    "DELETE FROM `PersistedGrant` " +
                    "WHERE DATE_ADD(CAST(REPLACE(LEFT(JSON_VALUE(Data, '$.CreationTime'), 19), 'T', ' ') AS DATETIME), " +
                    "INTERVAL CAST(JSON_VALUE(Data, '$.Lifetime') AS SIGNED) SECOND) <= {0}",
                    System.DateTime.UtcNow);
            }

            var sqlStatement = new System.Text.StringBuilder();
            sqlStatement.Append("DELETE FROM [dbo].[PersistedGrant] ");
            sqlStatement.Append("WHERE [Key] IN ( ");
            sqlStatement.Append("SELECT [Key] FROM [dbo].[PersistedGrant] ");
            // CreationTime is parsed as datetimeoffset, converted to datetime2, then Lifetime
            // seconds are added. For example, created 10:00:00 with Lifetime 3600, checked at
            // 11:00:00, gives DATEDIFF 0, so the grant is deleted.
            sqlStatement.Append("WHERE DATEDIFF(second, SYSUTCDATETIME(), DATEADD(ss, CONVERT(int, JSON_VALUE(Data, '$.Lifetime')), CONVERT(datetime2, CONVERT(datetimeoffset, JSON_VALUE(Data, '$.CreationTime'), 1)))) <= 0)");

            int rowsAffected = await this.context.Database.ExecuteSqlRawAsync(sqlStatement.ToString());

            return rowsAffected;
        }
    }
}
