/*
 * Queues, within the partial Initial migration, creation of the TaskCustomFieldValue and
 * IndirectRate tables with their keys and foreign keys. Operations run in the order added, so
 * every table these foreign keys point to must be created before this helper is called.
 */
#pragma warning disable 1591

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
	using VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer;
	using Microsoft.EntityFrameworkCore;
	using Microsoft.EntityFrameworkCore.Infrastructure;
	using Microsoft.EntityFrameworkCore.Migrations;

	public partial class Initial : Migration
	{
		private void CreateTaskCustomFieldValueAndIndirectRateTables(MigrationBuilder migrationBuilder)
		{
			migrationBuilder.CreateTable(
				name: "TaskCustomFieldValue",
				columns: table => new
				{
					TaskId = table.Column<int>(nullable: false),
					TaskCustomFieldDefinitionId = table.Column<int>(nullable: false),
					TaskCustomFieldDefinitionListValueId = table.Column<int>(nullable: true)
				},
				constraints: table =>
				{
					// The composite key allows one value row per task and field definition, so a
					// second row for the same pair is rejected.
					table.PrimaryKey("PK_TaskCustomFieldValue", x => new { x.TaskId, x.TaskCustomFieldDefinitionId });
					// Restrict blocks deleting a field definition while any value row still refers
					// to it.
					table.ForeignKey(
						name: "FK_TaskCustomFldVal_TaskCustomFldDef_TaskCustomFldDefId",
						column: x => x.TaskCustomFieldDefinitionId,
						principalTable: "TaskCustomFieldDefinition",
						principalColumn: "Id",
						onDelete: ReferentialAction.Restrict);
					// The list-value column is nullable, so a row may hold no list choice, and
					// this key is not checked on null.
					table.ForeignKey(
						name: "FK_TaskCustomFldVal_TaskCustomFldDefLVal_TaskCustomFldDefLValId",
						column: x => x.TaskCustomFieldDefinitionListValueId,
						principalTable: "TaskCustomFieldDefinitionListValue",
						principalColumn: "Id",
						onDelete: ReferentialAction.Restrict);
					// Deleting a task also deletes its custom field values.
					table.ForeignKey(
						name: "FK_TaskCustomFieldValue_Task_TaskId",
						column: x => x.TaskId,
						principalTable: "Task",
						principalColumn: "Id",
						onDelete: ReferentialAction.Cascade);
				});
			migrationBuilder.CreateTable(
				name: "IndirectRate",
				columns: table => new
				{
					IndirectPoolId = table.Column<int>(nullable: false),
					IndirectRateTableId = table.Column<int>(nullable: false),
					IndirectElement = table.Column<int>(nullable: false)
				},
				constraints: table =>
				{
					table.PrimaryKey("PK_IndirectRate", x => new { x.IndirectPoolId, x.IndirectRateTableId, x.IndirectElement });
					// Both columns together must match the two-column key of an
					// IndirectRateTableElement row, and deleting that row cascades to its rates.
					table.ForeignKey(
						name: "FK_IndirectRate_IndirectRateTableElement_IndirectPoolId",
						columns: x => new { x.IndirectPoolId, x.IndirectRateTableId },
						principalTable: "IndirectRateTableElement",
						principalColumns: new[] { "IndirectPoolId", "IndirectRateTableId" },
						onDelete: ReferentialAction.Cascade);
				});
		}
	}
}
