/*
 * Creates two SQL Server tables that attach resource field values to travel data: one per travel
 * record and one holding defaults per travel rate table element. Because every foreign key points
 * at ResourceField, ResourceFieldValue, Travel or TravelRateTableElement, those tables must exist
 * before this runs. Field and value rows are protected from deletion, while travel and
 * rate-table-element rows take their linked rows with them.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// Runs as part of the partial Initial migration's upgrade path and only issues CreateTable
        /// operations, so it drops nothing and alters no existing table.
        /// </summary>
        private void UpTravelResourceFieldInfo(MigrationBuilder migrationBuilder)
        {
			migrationBuilder.CreateTable(
                name: "TravelResourceFieldInfo",
                columns: table => new
                {
                    TravelId = table.Column<long>(type: "bigint", nullable: false),
                    DefinitionId = table.Column<long>(type: "bigint", nullable: false),
                    ValueId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // ValueId is outside the key, so a travel holds at most one value per field
                    // definition; a second row for the same travel and field is rejected.
                    table.PrimaryKey("PK_TravelResourceFieldInfo", x => new { x.TravelId, x.DefinitionId });
                    // Restrict blocks deleting a resource field while any travel row still uses it
                    // as its definition.
                    table.ForeignKey(
                        name: "FK_TravelResourceFieldInfo_ResourceField_ResourceFieldId",
                        column: x => x.DefinitionId,
                        principalTable: "ResourceField",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_TravelResourceFieldInfo_ResourceFldValue_ResourceFldValueId",
                        column: x => x.ValueId,
                        principalTable: "ResourceFieldValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade means deleting a travel also deletes all its field rows, with no
                    // separate cleanup needed.
                    table.ForeignKey(
                        name: "FK_TravelResourceFieldInfo_Travel_TravelId",
                        column: x => x.TravelId,
                        principalTable: "Travel",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DefaultTravelResourceFieldInfo",
                columns: table => new
                {
                    DestinationId = table.Column<long>(type: "bigint", nullable: false),
                    TravelRateTableId = table.Column<long>(type: "bigint", nullable: false),
                    ResourceFieldId = table.Column<long>(type: "bigint", nullable: false),
                    ResourceFieldValueId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The key allows one default value per resource field for each destination and
                    // rate-table pair.
                    table.PrimaryKey("PK_DefaultTravelResourceFieldInfo", x => new { x.DestinationId, x.TravelRateTableId, x.ResourceFieldId });
                    table.ForeignKey(
                        name: "FK_DefTvlResFldInfo_ResourceField_ResourceFieldId",
                        column: x => x.ResourceFieldId,
                        principalTable: "ResourceField",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_DefTvlResFldInfo_ResourceFieldValue_ResourceFieldValueId",
                        column: x => x.ResourceFieldValueId,
                        principalTable: "ResourceFieldValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // This composite key must match TravelRateTableElement's own pair in order;
                    // deleting that element cascades and removes its defaults.
                    table.ForeignKey(
                        name: "FK_DefTvlResFldInfo_TravelElement_DestinationId",
                        columns: x => new { x.DestinationId, x.TravelRateTableId },
                        principalTable: "TravelRateTableElement",
                        principalColumns: new[] { "DestinationId", "TravelRateTableId" },
                        onDelete: ReferentialAction.Cascade);
                });
		}
    }
}
