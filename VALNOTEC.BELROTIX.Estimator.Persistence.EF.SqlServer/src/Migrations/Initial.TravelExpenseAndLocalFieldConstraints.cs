/*
 * Declares the primary keys and foreign keys of two tables that hang off Travel. Two private
 * column classes serve as the column type of CreateTableBuilder, so key lambdas such as x =>
 * x.TravelId pick columns by property name. Each Configure method takes such a builder and adds a
 * composite primary key plus foreign keys. Every foreign key leaves updates as NoAction and
 * restricts deletes, except the link to Travel, which cascades.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// Property names here must match those used in the key lambdas below. Each property holds
        /// the builder of one added column.
        /// </summary>
        private sealed class TravelExpenseColumns
        {
            public OperationBuilder<AddColumnOperation> TravelExpenseId { get; set; }
            public OperationBuilder<AddColumnOperation> TravelId { get; set; }
            public OperationBuilder<AddColumnOperation> IndirectPoolId { get; set; }
            public OperationBuilder<AddColumnOperation> RateBandId { get; set; }
            public OperationBuilder<AddColumnOperation> ResourceId { get; set; }
        }

        private sealed class TravelLocalResourceFieldInfoColumns
        {
            public OperationBuilder<AddColumnOperation> TravelId { get; set; }
            public OperationBuilder<AddColumnOperation> DefinitionId { get; set; }
            public OperationBuilder<AddColumnOperation> ValueId { get; set; }
        }

        /// <summary>
        /// The key is (TravelExpenseId, TravelId), and TravelExpenseId also references
        /// TravelExpenseDefinition. So a travel holds at most one row per expense definition, and a
        /// second row for the same pair violates the primary key.
        /// </summary>
        private void ConfigureTravelExpenseConstraints(CreateTableBuilder<TravelExpenseColumns> table) {
            table.PrimaryKey("PK_TravelExpense", x => new { x.TravelExpenseId, x.TravelId });
            // Restrict means an IndirectPool, RateBand, Resource or TravelExpenseDefinition row
            // cannot be deleted while a TravelExpense row points at it.
            table.ForeignKey(
                name: "FK_TravelExpense_IndirectPool_IndirectPoolId",
                column: x => x.IndirectPoolId,
                principalTable: "IndirectPool",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict,
                onUpdate: ReferentialAction.NoAction);
            table.ForeignKey(
                name: "FK_TravelExpense_RateBand_RateBandId",
                column: x => x.RateBandId,
                principalTable: "RateBand",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict,
                onUpdate: ReferentialAction.NoAction);
            table.ForeignKey(
                name: "FK_TravelExpense_Resource_ResourceId",
                column: x => x.ResourceId,
                principalTable: "Resource",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict,
                onUpdate: ReferentialAction.NoAction);
            table.ForeignKey(
                name: "FK_TravelExpense_TravelExpenseDefinition_TravelExpenseId",
                column: x => x.TravelExpenseId,
                principalTable: "TravelExpenseDefinition",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict,
                onUpdate: ReferentialAction.NoAction);
            // Only this link cascades: deleting a Travel row also deletes its TravelExpense rows
            // instead of being refused.
            table.ForeignKey(
                name: "FK_TravelExpense_Travel_TravelId",
                column: x => x.TravelId,
                principalTable: "Travel",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade,
                onUpdate: ReferentialAction.NoAction);
        }

        private void ConfigureTravelLocalResourceFieldInfoConstraints(CreateTableBuilder<TravelLocalResourceFieldInfoColumns> table) {
            // There is one row per travel and custom field definition. ValueId is outside the key,
            // so the chosen value can change without changing which row it is.
            table.PrimaryKey("PK_TravelLocalResourceFieldInfo", x => new { x.TravelId, x.DefinitionId });
            table.ForeignKey(
                name: "FK_TravelLocalResFldInfo_LocalResourceCustomField_DefinitionId",
                column: x => x.DefinitionId,
                principalTable: "LocalResourceCustomField",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict,
                onUpdate: ReferentialAction.NoAction);
            table.ForeignKey(
                name: "FK_TravelLocalResFldInfo_LocalResourceCustomFieldValue_ValueId",
                column: x => x.ValueId,
                principalTable: "LocalResourceCustomFieldValue",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict,
                onUpdate: ReferentialAction.NoAction);
            // As with expenses, deleting a Travel cascades to these rows, while deleting a field
            // definition or value that is still referenced is refused.
            table.ForeignKey(
                name: "FK_TravelLocalResourceFieldInfo_Travel_TravelId",
                column: x => x.TravelId,
                principalTable: "Travel",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade,
                onUpdate: ReferentialAction.NoAction);
        }
    }
}
