/*
 * Declares part of an Entity Framework Core migration model snapshot class, derived from
 * ModelSnapshot, with only an empty constructor here.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Migrations;

    partial class SqlServerDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Takes no arguments and does nothing beyond the base constructor.
        /// </summary>
        public SqlServerDbContextModelSnapshot()
        {
        }
    }
}
