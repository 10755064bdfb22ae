namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext(typeof(SqlServerDbContext))]
    [Migration("20200521234503_Upgrade106")]
    public partial class Upgrade106 : Migration
    {
    }
}
