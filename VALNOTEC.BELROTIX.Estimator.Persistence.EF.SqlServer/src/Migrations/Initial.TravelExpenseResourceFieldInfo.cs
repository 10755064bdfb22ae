/*
 * Adds the table that attaches resource field definitions, each with an optional chosen value, to
 * travel expenses, as one step of the partial Initial migration. Every table it references must
 * already exist when this operation runs.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations {
    public partial class Initial : Migration {

        private void UpTravelExpenseResourceFieldInfo(MigrationBuilder migrationBuilder) {

            // add foreign keys
            migrationBuilder.CreateTable(
                name: "TravelExpenseResourceFieldInfo",
                columns: table => new {
                    DefinitionId = table.Column<int>(nullable: false),
                    TravelExpenseId = table.Column<int>(nullable: false),
                    TravelId = table.Column<int>(nullable: false),
                    ValueId = table.Column<int>(nullable: true)
                },
                constraints: table => {
                // The composite key allows one row per field definition per travel expense.
                // TravelId is part of it because TravelExpense is keyed by the pair
                // (TravelExpenseId, TravelId).
                table.PrimaryKey("PK_TravelExpenseResourceFieldInfo", x => new { x.DefinitionId, x.TravelExpenseId, x.TravelId });
                // Restrict blocks deleting a ResourceField while rows here still use it.
                table.ForeignKey("FK_TravelExpenseRF_ResourceField_ResourceFieldId", x => x.DefinitionId, "ResourceField", "Id", onDelete: ReferentialAction.Restrict);
                // ValueId is nullable, so a row may hold no value, and the constraint is checked
                // only when one is set.
                table.ForeignKey("FK_TravelExpenseRF_ResourceFldValue_ResourceFldValueId", x => x.ValueId, "ResourceFieldValue", "Id", onDelete: ReferentialAction.Restrict);
                table.ForeignKey("FK_TravelExpenseRF_Travel_TravelId", x => x.TravelId, "Travel", "Id", onDelete: ReferentialAction.Restrict);
                // Key columns must match TravelExpense's key in order. Cascade removes these rows
                // when their travel expense is deleted.
                table.ForeignKey("FK_TravelExpenseRF_TravelExpense_TravelExpenseId", x => new { x.TravelExpenseId, x.TravelId }, "TravelExpense", new[] { "TravelExpenseId", "TravelId" }, onDelete: ReferentialAction.Cascade);
            });
        }

    }

}
