/*
 * Creates three tables for the Initial migration's schema. Two hold one decimal value set per
 * period for resource and travel estimates, and the third links travel estimates to travel expense
 * definitions. Each table is keyed on its parent id plus a second column and has foreign keys to
 * tables defined elsewhere.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// The tables it references (ResourceEstimate, TravelEstimate and TravelExpenseDefinition)
        /// must already exist when these operations run, or the foreign keys cannot be created.
        /// </summary>
        private void UpEstimateValuesAndExpenses(MigrationBuilder migrationBuilder)
        {
            // RateOverride is the only nullable column here, so every period row must carry hours
            // and a multiplier.
            migrationBuilder.CreateTable(
                name: "ResourceEstimateDiscreteValue",
                columns: table => new
                {
                    ResourceEstimateId = table.Column<Guid>(nullable: false),
                    Period = table.Column<int>(nullable: false),
                    EstimatedTimeHours = table.Column<decimal>(nullable: false),
                    TotalOvertimeHours = table.Column<decimal>(nullable: false),
                    RateOvertimeMultiplier = table.Column<decimal>(nullable: false),
                    RateOverride = table.Column<decimal>(nullable: true)
                },
                constraints: table =>
                {
                    // The composite key allows at most one row per resource estimate and period,
                    // so inserting (id, 3) twice fails.
                    table.PrimaryKey("PK_ResourceEstimateDiscreteValue", x => new { x.ResourceEstimateId, x.Period });
                    // Cascade means deleting a ResourceEstimate row also deletes all of its period
                    // rows.
                    table.ForeignKey(
                        name: "FK_ResEstimateDiscreteValue_ResourceEstimate_ResourceEstimateId",
                        column: x => x.ResourceEstimateId,
                        principalTable: "ResourceEstimate",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TravelEstimateDiscreteValue",
                columns: table => new
                {
                    TravelEstimateId = table.Column<Guid>(nullable: false),
                    Period = table.Column<int>(nullable: false),
                    Value = table.Column<decimal>(nullable: false)
                },
                constraints: table =>
                {
                    // As with resources, each travel estimate can hold only one Value per Period.
                    table.PrimaryKey("PK_TravelEstimateDiscreteValue", x => new { x.TravelEstimateId, x.Period });
                    table.ForeignKey(
                        name: "FK_TravelEstimateDiscreteValue_TravelEstimate_TravelEstimateId",
                        column: x => x.TravelEstimateId,
                        principalTable: "TravelEstimate",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TravelEstimateExpense",
                columns: table => new
                {
                    TravelExpenseId = table.Column<Guid>(nullable: false),
                    TravelEstimateId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    // The pair forms the key, so a given expense definition can be linked to a
                    // given travel estimate only once.
                    table.PrimaryKey("PK_TravelEstimateExpense", x => new { x.TravelEstimateId, x.TravelExpenseId });
                    // Deleting a travel estimate removes its expense links along with it.
                    table.ForeignKey(
                        name: "FK_TravelEstimateExpense_TravelEstimate_TravelEstimateId",
                        column: x => x.TravelEstimateId,
                        principalTable: "TravelEstimate",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict blocks deleting an expense definition while any travel estimate
                    // still links to it.
                    table.ForeignKey(
                        name: "FK_TravelEstimateExpense_TravelExpenseDefinition_TravelExpenseId",
                        column: x => x.TravelExpenseId,
                        principalTable: "TravelExpenseDefinition",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });
        }
    }
}
