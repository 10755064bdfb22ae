/*
 * Adds two tables to the SQL Server schema as one step of the Initial migration: TaskFollower
 * links users to task activities, and DefaultResourceField stores one chosen field value for a
 * resource within a direct rate table. Every foreign key here points at User, TaskActivity,
 * ResourceField, ResourceFieldValue or DirectRateTableElement, so those tables must already exist
 * when this step runs.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        private void UpTaskFollowerAndDefaultResourceField(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "TaskFollower",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    TaskActivityId = table.Column<int>(nullable: false),
                    FollowerId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // The key is the pair rather than Id, so a user can follow a given task
                    // activity only once; a duplicate pair fails with a key violation. Id is still
                    // filled by the identity column.
                    table.PrimaryKey("PK_TaskFollower", x => new { x.TaskActivityId, x.FollowerId });
                    // Deleting a user removes the user's follower rows.
                    table.ForeignKey(
                        name: "PK_TaskFollower_User_FollowerId",
                        column: x => x.FollowerId,
                        principalTable: "User",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a task activity removes its follower rows.
                    table.ForeignKey(
                        name: "PK_TaskFollower_TaskActivity_TaskActivityId",
                        column: x => x.TaskActivityId,
                        principalTable: "TaskActivity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DefaultResourceField",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    ResourceId = table.Column<int>(nullable: false),
                    DirectRateTableId = table.Column<int>(nullable: false),
                    ResourceFieldId = table.Column<int>(nullable: false),
                    ResourceFieldValueId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // At most one row per resource, rate table and field, for example a single
                    // value for field 7 of resource 5 in rate table 2.
                    table.PrimaryKey("PK_DefaultResourceField", x => new { x.ResourceId, x.DirectRateTableId, x.ResourceFieldId });
                    // Restrict blocks deleting a ResourceField while any row here still uses it.
                    table.ForeignKey(
                        name: "FK_DefaultResourceField_ResourceField_ResourceFieldId",
                        column: x => x.ResourceFieldId,
                        principalTable: "ResourceField",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Likewise, a ResourceFieldValue in use here cannot be deleted.
                    table.ForeignKey(
                        name: "FK_DefaultResourceField_ResourceFieldValue_ResourceFieldValueId",
                        column: x => x.ResourceFieldValueId,
                        principalTable: "ResourceFieldValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // The resource and rate table pair must match an existing
                    // DirectRateTableElement, and deleting that element removes its default field
                    // rows.
                    table.ForeignKey(
                        name: "FK_DefaultResourceField_DirectRateTableElement_ResourceId",
                        columns: x => new { x.ResourceId, x.DirectRateTableId },
                        principalTable: "DirectRateTableElement",
                        principalColumns: new[] { "ResourceId", "DirectRateTableId" },
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
