/*
 * Builds the table that links a travel expense to local resource custom field definitions and the
 * value chosen for each, as part of the Initial migration's schema creation. Rows depend on four
 * other tables, which must exist before this table is created.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        private void UpTravelExpenseLocalResourceFieldInfo(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "TravelExpenseLocalResourceFieldInfo",
                columns: table => new
                {
                    DefinitionId = table.Column<Guid>(nullable: false),
                    TravelExpenseId = table.Column<Guid>(nullable: false),
                    TravelId = table.Column<Guid>(nullable: false),
                    ValueId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    // ValueId is left out of the key, so each definition holds at most one value
                    // per expense and travel pair.
                    table.PrimaryKey("PK_TravelExpenseLocalResourceFieldInfo", x => new { x.DefinitionId, x.TravelExpenseId, x.TravelId });
                    // Restrict makes deleting a definition, value or travel fail while any row
                    // here still references it.
                    table.ForeignKey(
                        name: "FK_TravelExpenseLocalRF_LocalResourceCustomField_DefinitionId",
                        column: x => x.DefinitionId,
                        principalTable: "LocalResourceCustomField",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_TravelExpenseLocalRF_LocalResourceCustomFieldValue_ValueId",
                        column: x => x.ValueId,
                        principalTable: "LocalResourceCustomFieldValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_TravelExpenseLocalRF_Travel_TravelId",
                        column: x => x.TravelId,
                        principalTable: "Travel",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // TravelId feeds both this composite key and the Travel key, so the expense
                    // must belong to that same travel. Deleting the expense removes its rows here
                    // by cascade.
                    table.ForeignKey(
                        name: "FK_TravelExpenseLocalRF_TravelExpense_TravelExpenseId",
                        columns: x => new { x.TravelExpenseId, x.TravelId },
                        principalTable: "TravelExpense",
                        principalColumns: new[] { "TravelExpenseId", "TravelId" },
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
