using VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    [DbContext(typeof(SqlServerDbContext))]
    [Migration("20190524210800_Initial")]
    public partial class Initial : Migration
    {
        /// <summary>
        /// Runs the parts of this migration, each in its own file, referenced tables first.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            UpAliasFieldInfo(migrationBuilder);
            UpRateTableElements(migrationBuilder);
            CreateTaskCustomFieldValueAndIndirectRateTables(migrationBuilder);
            UpTaskFollowerAndDefaultResourceField(migrationBuilder);
            UpTravelResourceFieldInfo(migrationBuilder);
            UpEstimateValuesAndExpenses(migrationBuilder);
            UpTravelExpenseResourceFieldInfo(migrationBuilder);
            UpTravelExpenseLocalResourceFieldInfo(migrationBuilder);
            UpDefaultTravelExpenseResourceFieldInfo(migrationBuilder);
        }
    }
}
