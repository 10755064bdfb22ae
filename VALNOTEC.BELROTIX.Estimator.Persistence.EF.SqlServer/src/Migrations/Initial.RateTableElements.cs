/*
 * Builds the SQL Server tables that hold the elements of travel and direct rate tables, as a
 * private step of the Initial migration. Each table links its rows to existing Destination,
 * Resource, RateBand, IndirectPool and rate table rows through foreign keys, so those principal
 * tables must already exist when this step runs.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        private void UpRateTableElements(MigrationBuilder migrationBuilder)
        {
            // Each row stores a yearly price for one destination within one travel rate table, and
            // ResourceId is a plain column outside the key.
            migrationBuilder.CreateTable(
                name: "TravelRateTableElement",
                columns: table => new
                {
                    DestinationId = table.Column<int>(nullable: false),
                    YearlyPrice = table.Column<decimal>(nullable: false),
                    ResourceId = table.Column<int>(nullable: false),
                    TravelRateTableId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key allows one element per destination per travel rate table;
                    // a second row for destination 3 in table 1 is rejected even when its
                    // ResourceId differs.
                    table.PrimaryKey("PK_TravelRateTableElement", x => new { x.DestinationId, x.TravelRateTableId });
                    table.ForeignKey(
                        name: "FK_TravelRateTableElement_Destination_DestinationId",
                        column: x => x.DestinationId,
                        principalTable: "Destination",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Restrict makes deleting a Resource fail while any travel element still
                    // refers to it.
                    table.ForeignKey(
                        name: "FK_TravelRateTableElement_Resource_ResourceId",
                        column: x => x.ResourceId,
                        principalTable: "Resource",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade removes every element of a travel rate table when that table is
                    // deleted, so its elements never block the delete.
                    table.ForeignKey(
                        name: "FK_TravelRateTableElement_TravelRateTable_TravelRateTableId",
                        column: x => x.TravelRateTableId,
                        principalTable: "TravelRateTable",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectRateTableElement",
                columns: table => new
                {
                    YearlyPrice = table.Column<decimal>(nullable: false),
                    ResourceId = table.Column<int>(nullable: false),
                    RateBandId = table.Column<int>(nullable: false),
                    IndirectPoolId = table.Column<int>(nullable: true),
                    DirectRateTableId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // The key allows one element per resource per direct rate table, so ResourceId
                    // here is both a key column and a foreign key.
                    table.PrimaryKey("PK_DirectRateTableElement", x => new { x.ResourceId, x.DirectRateTableId });
                    table.ForeignKey(
                        name: "FK_DirectRateTableElement_DirectRateTable_DirectRateTableId",
                        column: x => x.DirectRateTableId,
                        principalTable: "DirectRateTable",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // IndirectPoolId is nullable, so a row without a pool passes this key and only
                    // non-null values must match an IndirectPool row.
                    table.ForeignKey(
                        name: "FK_DirectRateTableElement_IndirectPool_IndirectPoolId",
                        column: x => x.IndirectPoolId,
                        principalTable: "IndirectPool",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Restrict makes deleting a RateBand fail while any direct element still uses
                    // it.
                    table.ForeignKey(
                        name: "FK_DirectRateTableElement_RateBand_RateBandId",
                        column: x => x.RateBandId,
                        principalTable: "RateBand",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_DirectRateTableElement_Resource_ResourceId",
                        column: x => x.ResourceId,
                        principalTable: "Resource",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });
        }
    }
}
