/*
 * Adds the schema for attaching entity locks to four kinds of records: proposal breakdown
 * structure entries, resource aliases, resource estimates and tasks. Up creates one link table per
 * kind, and all four share the same shape: an integer LockId pointing at EntityLock.Id and an
 * integer SourceId pointing at the locked record's Id. The referenced tables must already exist
 * when this migration runs, because each foreign key needs its principal table.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Upgrade107 : Migration
    {
        /// <summary>
        /// Runs four CreateTable calls that are independent of each other. Each one creates its
        /// columns, its composite primary key and both of its foreign keys in a single statement.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Links EntityLock rows to ProposalBreakdownStructure rows. Neither column is
            // nullable, so a link row always names both a lock and a record.
            migrationBuilder.CreateTable(
                name: "PBSLockObject",
                columns: table => new
                {
                    LockId = table.Column<int>(nullable: false),
                    SourceId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // With the key on the pair (LockId, SourceId), one lock can cover many records
                    // and one record can sit under many locks. Inserting the same pair twice fails
                    // with a key violation.
                    table.PrimaryKey("PK_PBSLockObject", x => new { x.LockId, x.SourceId });
                    // With Cascade, deleting an EntityLock row also deletes every link row that
                    // points at it, so removing a lock releases all of its records at once.
                    table.ForeignKey(
                        name: "FK_PBSLockObject_EntityLock_LockId",
                        column: x => x.LockId,
                        principalTable: "EntityLock",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // With Restrict, deleting a ProposalBreakdownStructure row fails while any
                    // link row still references it. Such link rows have to be removed first, for
                    // example by deleting their lock.
                    table.ForeignKey(
                        name: "FK_PBSLockObject_PBS_SourceId",
                        column: x => x.SourceId,
                        principalTable: "ProposalBreakdownStructure",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Uses the same key and delete rules as the table above, with ResourceAlias as the
            // locked table.
            migrationBuilder.CreateTable(
                name: "ResourceAliasLockObject",
                columns: table => new
                {
                    LockId = table.Column<int>(nullable: false),
                    SourceId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ResourceAliasLockObject", x => new { x.LockId, x.SourceId });
                    table.ForeignKey(
                        name: "FK_ResourceAliasLockObject_EntityLock_LockId",
                        column: x => x.LockId,
                        principalTable: "EntityLock",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ResourceAliasLockObject_ResourceAlias_SourceId",
                        column: x => x.SourceId,
                        principalTable: "ResourceAlias",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Uses the same pattern, with ResourceEstimate as the locked table.
            migrationBuilder.CreateTable(
                name: "ResourceEstimateLockObject",
                columns: table => new
                {
                    LockId = table.Column<int>(nullable: false),
                    SourceId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ResourceEstimateLockObject", x => new { x.LockId, x.SourceId });
                    table.ForeignKey(
                        name: "FK_ResourceEstimateLockObject_EntityLock_LockId",
                        column: x => x.LockId,
                        principalTable: "EntityLock",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ResourceEstimateLockObject_ResourceEstimate_SourceId",
                        column: x => x.SourceId,
                        principalTable: "ResourceEstimate",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Uses the same pattern, with Task as the locked table.
            migrationBuilder.CreateTable(
                name: "TaskLockObject",
                columns: table => new
                {
                    LockId = table.Column<int>(nullable: false),
                    SourceId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TaskLockObject", x => new { x.LockId, x.SourceId });
                    table.ForeignKey(
                        name: "FK_TaskLockObject_EntityLock_LockId",
                        column: x => x.LockId,
                        principalTable: "EntityLock",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Because of Restrict, a Task that is still under a lock cannot be deleted.
                    // Deleting its EntityLock row first removes the link row through the cascade,
                    // and the Task can then be deleted.
                    table.ForeignKey(
                        name: "FK_TaskLockObject_Task_SourceId",
                        column: x => x.SourceId,
                        principalTable: "Task",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });
        }
    }
}
