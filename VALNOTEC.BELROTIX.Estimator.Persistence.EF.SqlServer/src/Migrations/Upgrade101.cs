using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    [DbContext(typeof(SqlServerDbContext))]
    [Migration ( "20190702234221_Upgrade101" )]
    public partial class Upgrade101 : Migration
    {
    }
}
