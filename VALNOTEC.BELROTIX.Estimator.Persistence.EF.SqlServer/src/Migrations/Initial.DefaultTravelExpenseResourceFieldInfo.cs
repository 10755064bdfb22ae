/*
 * Creates the DefaultTravelExpenseResourceFieldInfo table as one step of the Initial migration.
 * Each row links a travel rate table element expense and a resource field to a default resource
 * field value.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// The referenced ResourceField, ResourceFieldValue and TravelRateTableElementExpense
        /// tables must already exist, or creating the foreign keys fails.
        /// </summary>
        private void UpDefaultTravelExpenseResourceFieldInfo(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DefaultTravelExpenseResourceFieldInfo",
                columns: table => new
                {
                    ResourceFieldValueId = table.Column<int>(nullable: false),
                    TravelRateTableId = table.Column<int>(nullable: false),
                    TravelExpenseDefinitionId = table.Column<int>(nullable: false),
                    DestinationId = table.Column<int>(nullable: false),
                    ResourceFieldId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // ResourceFieldValueId is left out of the key, so each destination, rate
                    // table, expense definition and resource field combination holds at most one
                    // default value.
                    table.PrimaryKey("PK_DefaultTravelExpenseResourceFieldInfo", x => new { x.DestinationId, x.TravelRateTableId, x.TravelExpenseDefinitionId, x.ResourceFieldId });
                    // Restrict blocks deleting a resource field while rows here still point to it.
                    table.ForeignKey(
                        name: "FK_DefTvlExpResFldInfo_ResourceField_ResourceFieldId",
                        column: x => x.ResourceFieldId,
                        principalTable: "ResourceField",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Restrict likewise blocks deleting a value that is still used as a default.
                    table.ForeignKey(
                        name: "FK_DefTvlExpResFldInfo_ResourceFieldValue_ResourceFieldValueId",
                        column: x => x.ResourceFieldValueId,
                        principalTable: "ResourceFieldValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade deletes these rows when their parent element expense row is deleted.
                    // This foreign key reuses the first three key columns.
                    table.ForeignKey(
                        name: "FK_DefTvlExpResFldInfo_TravelExpenseElement_DestinationId",
                        columns: x => new { x.DestinationId, x.TravelRateTableId, x.TravelExpenseDefinitionId },
                        principalTable: "TravelRateTableElementExpense",
                        principalColumns: new[] { "DestinationId", "TravelRateTableId", "TravelExpenseDefinitionId" },
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
