using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    [DbContext(typeof(SqlServerDbContext))]
    [Migration("20191029185233_Upgrade103")]
    public partial class Upgrade103 : Migration
    {
        /// <summary>
        /// This version changed no table.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }
    }
}
