/*
 * Reshapes a SQL Server schema for rates, estimates and activities as an Entity Framework Core
 * migration. Up first removes the foreign keys, then the rate-band tables and the PBSFollower link
 * table, then the indexes on Rates that point into them. It then replaces the Rates price column
 * with a high bound and a value-or-percentage column, renames RangeFrom to Value, and adds
 * non-nullable price, factor, time and classification columns to Estimate, Activities and
 * ActivityCostEstimation. Down reverses these steps in dependency order and rebuilds the removed
 * tables, indexes and keys in their earlier shape. Enum-backed columns hold strings, and their
 * defaults come from enum member names.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Values;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;


namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    /// <summary>
    /// Binds this migration to SqlServerDbContext, so the EF tools apply it only for that context.
    /// The migration id is what the migrations history table records after Up runs. Changing it
    /// makes EF treat the migration as not yet applied.
    /// </summary>
    [DbContext(typeof(SqlServerDbContext))]
    [Migration("20190524210800_Initial")]
    public class Initial : Migration
    {
        /// <summary>
        /// Each step must come after anything it depends on: keys before the tables they reference,
        /// and link tables before their principals.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQL Server refuses to drop a table that a foreign key still references. For that
            // reason the keys into RateBand and RateBandTable are dropped before any DropTable
            // call.
            migrationBuilder.DropForeignKey(
                "FK_RateBand_RateBandTable_RateBandTableId",
                "RateBand");

            migrationBuilder.DropForeignKey(
                "FK_Rates_RateBand_OriginalRateBandId",
                "Rates");

            // This is a foreign key from Rates.RateBandId to RateBand, despite its PK prefix. Down
            // recreates it under exactly this name, and the name must match for the drop to
            // succeed.
            migrationBuilder.DropForeignKey(
                "PK_Rates_RateBand_RateBandId",
                "Rates");

            // PBSFollower references only User and PBSActivity, and neither is touched here, so it
            // can be dropped at any point in this sequence.
            migrationBuilder.DropTable(
                "PBSFollower");

            // RateBandTableElement references both RateBand and RateBandTable, so it has to go
            // before either of them.
            migrationBuilder.DropTable(
                "RateBandTableElement");

            migrationBuilder.DropTable(
                "RateBand");

            // RateBandTable is dropped last, because by now neither RateBand nor the element table
            // references it.
            migrationBuilder.DropTable(
                "RateBandTable");

            // Only the indexes are removed here. The Rates columns OriginalRateBandId and
            // RateBandId stay in place, and Down builds indexes on them again.
            migrationBuilder.DropIndex(
                "IX_Rates_OriginalRateBandId",
                "Rates");

            migrationBuilder.DropIndex(
                "IX_Rates_RateBandId",
                "Rates");

            // Dropping Price discards its values. Down re-adds Price as nullable, so after an
            // Up/Down round trip every existing rate holds NULL there.
            migrationBuilder.DropColumn(
                "Price",
                "Rates");

            // A NOT NULL column added to a table that may already have rows needs a default. SQL
            // Server writes the default into every existing row, so each current Rates row gets
            // RangeHigh = 0.
            migrationBuilder.AddColumn<decimal>(
                "RangeHigh",
                "Rates",
                nullable: false,
                defaultValue: 0m);

            // The default is the enum member's name, taken from ToString when the migration runs.
            // Existing rates therefore store the text of RatePriceType.Value. Renaming that enum
            // member changes the string written by later runs of this migration.
            migrationBuilder.AddColumn<string>(
                "ValueOrPercentage",
                "Rates",
                nullable: false,
                defaultValue: RatePriceType.Value.ToString());

            // Arguments are old name, table, new name. A rename keeps the data, so each row's
            // former RangeFrom number becomes its Value.
            migrationBuilder.RenameColumn(
                "RangeFrom",
                "Rates",
                "Value");

            // Each price and factor column added to Estimate is NOT NULL with default 0. Every
            // estimate that already exists reads 0 in all of them right after Up.
            migrationBuilder.AddColumn<decimal>(
                "ExecutionPrice",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "PublicSpendingPrice",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "SalesPrice",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "ManagementPrice",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "DeliveryPrice",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "DevelopmentPrice",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "DeliveryWayFactor",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "SalesPMSolutionsPackFactor",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "PBSFactor",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "PBSPrice",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "ExternalPricePerAttribute",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "InternalPricePerAttribute",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "TotalPricePerAttribute",
                "Estimate",
                nullable: false,
                defaultValue: 0m);

            // Every existing activity gets ActivityOrder 0, so ordering among old rows is not
            // distinguished by this column.
            migrationBuilder.AddColumn<int>(
                "ActivityOrder",
                "Activities",
                nullable: false,
                defaultValue: 0);

            // 0.0m and the 0m used elsewhere are both zero. The column type chosen by SQL Server
            // sets the stored precision, not the literal's scale.
            migrationBuilder.AddColumn<decimal>(
                "ActivityPrice",
                "Activities",
                nullable: false,
                defaultValue: 0.0m);

            // Stored as the enum member's name. Existing activities are classified as
            // ActivityClassification.Total.
            migrationBuilder.AddColumn<string>(
                "Classification",
                "Activities",
                nullable: false,
                defaultValue: ActivityClassification.Total.ToString());

            // Cost, MinimumCost and MaximumCost all start at 0 for existing rows, so the minimum
            // equals the maximum until rows are updated.
            migrationBuilder.AddColumn<decimal>(
                "Cost",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<string>(
                "Currency",
                "Activities",
                nullable: false,
                defaultValue: "");

            // Existing activities fall into ActivityGroup.Other, written as that member's name.
            migrationBuilder.AddColumn<string>(
                "Group",
                "Activities",
                nullable: false,
                defaultValue: ActivityGroup.Other.ToString());

            migrationBuilder.AddColumn<decimal>(
                "MinimumCost",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "MaximumCost",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            // The minute-based time columns are int, while the person-hour and quarter columns are
            // decimal. Fractions can be stored only in the latter: for example, 1.5 person-hours
            // is allowed, but 90.5 minutes is not.
            migrationBuilder.AddColumn<int>(
                "TimeInMinutesEstimation",
                "Activities",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                "TimeInMinutesMax",
                "Activities",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                "TimeInMinutesReal",
                "Activities",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                "TimeInMinutesReaped",
                "Activities",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<decimal>(
                "TimeInPersonHourEstimation",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "TimeInPersonHourReaped",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "TimeInPersonHourReal",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "TimeInPersonHourMax",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "TimeQuartersEstimation",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "TimeQuartersMax",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "TimeQuartersReal",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            migrationBuilder.AddColumn<decimal>(
                "TimeQuartersReaped",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            // PublicSpendingFactor is the last Activities column. Like the rest of them, existing
            // rows get 0.
            migrationBuilder.AddColumn<decimal>(
                "PublicSpendingFactor",
                "Activities",
                nullable: false,
                defaultValue: 0m);

            // The percentage and value columns on ActivityCostEstimation default to 0 for existing
            // rows, just as on the other tables.
            migrationBuilder.AddColumn<decimal>(
                "DisaggregatedCostPercentage",
                "ActivityCostEstimation",
                nullable: false,
                defaultValue: 0m);

            // Nullable with no default, so every existing row gets NULL. No index or foreign key
            // is created for RateId here.
            migrationBuilder.AddColumn<long>(
                "RateId",
                "ActivityCostEstimation",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                "ValuePercentage",
                "ActivityCostEstimation",
                nullable: false,
                defaultValue: 0m);

            // Existing cost estimations get the name of ActivityCostEstimationType.Other as their
            // RateType.
            migrationBuilder.AddColumn<string>(
                "RateType",
                "ActivityCostEstimation",
                nullable: false,
                defaultValue: ActivityCostEstimationType.Other.ToString());
        }

        /// <summary>
        /// Rebuilds the earlier schema in the reverse dependency order of Up. The structure
        /// returns, but rows that Up deleted or columns it dropped come back empty or NULL.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The Rates columns added by Up are removed first, so the rename back to RangeFrom and
            // the re-added Price leave Rates in its earlier shape.
            migrationBuilder.DropColumn(
                "RangeHigh",
                "Rates");

            migrationBuilder.DropColumn(
                "ValueOrPercentage",
                "Rates");

            migrationBuilder.RenameColumn(
                "Value",
                "Rates",
                "RangeFrom");

            // Price is re-added as nullable, which lets existing rows take NULL without needing a
            // default.
            migrationBuilder.AddColumn<decimal>(
                "Price",
                "Rates",
                maxLength: 12,
                nullable: true);

            // The foreign keys below require the User and PBSActivity tables, each with an Id
            // column, to exist when Down runs.
            migrationBuilder.CreateTable(
                "PBSFollower",
                table => new
                {
                    PBSActivityId = table.Column<long>(nullable: false),
                    FollowerId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key on (PBSActivityId, FollowerId) lets a given user follow a
                    // given activity at most once.
                    table.PrimaryKey(
                        "PK_PBSFollower",
                        x => new {
                            x.PBSActivityId,
                            x.FollowerId
                        });
                    // Restrict makes SQL Server reject deleting a user or an activity while a
                    // PBSFollower row still points at it.
                    table.ForeignKey(
                        "PK_PBSFollower_User_FollowerId",
                        x => x.FollowerId,
                        principalTable: "User",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        "PK_PBSFollower_PBSActivity_PBSActivityId",
                        x => x.PBSActivityId,
                        principalTable: "PBSActivity",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // RateBandTable is created first because RateBand and RateBandTableElement both
            // reference it. Its Id is a bigint identity, so SQL Server assigns the values on
            // insert.
            migrationBuilder.CreateTable(
                "RateBandTable",
                table => new
                {
                    Id = table.Column<long>()
                        .Annotation("Relational:ColumnType", "bigint")
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    ActivityId = table.Column<long>(nullable: false),
                    TypeOfMeasurementUnit = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RateBandTable", x => x.Id);
                });

            // RateBand has to exist before RateBandTableElement and before the Rates foreign keys
            // added further down.
            migrationBuilder.CreateTable(
                "RateBand",
                table => new
                {
                    Id = table.Column<long>()
                        .Annotation("Relational:ColumnType", "bigint")
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    Price = table.Column<decimal>(nullable: false),
                    RangeFrom = table.Column<decimal>(nullable: false),
                    RangeHigh = table.Column<decimal>(nullable: false),
                    RateBandTableId = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RateBand", x => x.Id);
                    // Cascade means that deleting a RateBandTable row also deletes its RateBand
                    // rows. That delete still fails while RateBandTableElement rows reference the
                    // table or its bands, because those keys use Restrict.
                    table.ForeignKey(
                        "FK_RateBand_RateBandTable_RateBandTableId",
                        x => x.RateBandTableId,
                        "RateBandTable",
                        "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                "RateBandTableElement",
                table => new
                {
                    RateBandId = table.Column<long>(nullable: false),
                    RateBandTableId = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key (RateBandId, RateBandTableId) allows each band to appear
                    // at most once per table.
                    table.PrimaryKey(
                        "PK_RateBandTableElement",
                        x => new {
                            x.RateBandId,
                            x.RateBandTableId
                        });
                    table.ForeignKey(
                        "FK_RateBandTableElement_RateBand_RateBandId",
                        x => x.RateBandId,
                        principalTable: "RateBand",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        "FK_RateBandTableElement_RateBandTable_RateBandTableId",
                        x => x.RateBandTableId,
                        principalTable: "RateBandTable",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // A filtered unique index: each non-null OriginalRateBandId may appear on only one
            // rate, but any number of rates may hold NULL. For example, two rates with NULL are
            // accepted, while two rates both with 7 are rejected.
            migrationBuilder.CreateIndex(
                "IX_Rates_OriginalRateBandId",
                "Rates",
                "OriginalRateBandId",
                unique: true,
                filter: "[OriginalRateBandId] IS NOT NULL");

            // A plain, non-unique index, so many rates may share one RateBandId.
            migrationBuilder.CreateIndex(
                "IX_Rates_RateBandId",
                "Rates",
                "RateBandId");

            // Adding these keys checks the existing Rates rows. Every non-null OriginalRateBandId
            // or RateBandId must match an Id in RateBand, and RateBand has just been recreated
            // empty.
            migrationBuilder.AddForeignKey(
                "FK_Rates_RateBand_OriginalRateBandId",
                "Rates",
                "OriginalRateBandId",
                "RateBand",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                "PK_Rates_RateBand_RateBandId",
                "Rates",
                "RateBandId",
                "RateBand",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Up's added Estimate columns are dropped in the same order Up added them, and their
            // values are lost.
            migrationBuilder.DropColumn(
                "ExecutionPrice",
                "Estimate");

            migrationBuilder.DropColumn(
                "PublicSpendingPrice",
                "Estimate");

            migrationBuilder.DropColumn(
                "SalesPrice",
                "Estimate");

            migrationBuilder.DropColumn(
                "ManagementPrice",
                "Estimate");

            migrationBuilder.DropColumn(
                "DeliveryPrice",
                "Estimate");

            migrationBuilder.DropColumn(
                "DevelopmentPrice",
                "Estimate");

            migrationBuilder.DropColumn(
                "DeliveryWayFactor",
                "Estimate");

            migrationBuilder.DropColumn(
                "SalesPMSolutionsPackFactor",
                "Estimate");

            migrationBuilder.DropColumn(
                "PBSFactor",
                "Estimate");

            migrationBuilder.DropColumn(
                "PBSPrice",
                "Estimate");

            migrationBuilder.DropColumn(
                "ExternalPricePerAttribute",
                "Estimate");

            migrationBuilder.DropColumn(
                "InternalPricePerAttribute",
                "Estimate");

            migrationBuilder.DropColumn(
                "TotalPricePerAttribute",
                "Estimate");

            // Activities columns are dropped next. Nothing else in this migration references them,
            // so their order among themselves is free.
            migrationBuilder.DropColumn(
                "ActivityOrder",
                "Activities");

            migrationBuilder.DropColumn(
                "ActivityPrice",
                "Activities");

            migrationBuilder.DropColumn(
                "Classification",
                "Activities");

            migrationBuilder.DropColumn(
                "Cost",
                "Activities");

            migrationBuilder.DropColumn(
                "Currency",
                "Activities");

            migrationBuilder.DropColumn(
                "Group",
                "Activities");

            migrationBuilder.DropColumn(
                "MinimumCost",
                "Activities");

            migrationBuilder.DropColumn(
                "MaximumCost",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeInMinutesEstimation",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeInMinutesMax",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeInMinutesReal",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeInMinutesReaped",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeInPersonHourEstimation",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeInPersonHourReaped",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeInPersonHourReal",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeInPersonHourMax",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeQuartersEstimation",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeQuartersMax",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeQuartersReal",
                "Activities");

            migrationBuilder.DropColumn(
                "TimeQuartersReaped",
                "Activities");

            migrationBuilder.DropColumn(
                "PublicSpendingFactor",
                "Activities");

            // The ActivityCostEstimation columns go last. RateId has no key or index in this
            // migration, so it drops like any other column.
            migrationBuilder.DropColumn(
                "DisaggregatedCostPercentage",
                "ActivityCostEstimation");

            migrationBuilder.DropColumn(
                "RateId",
                "ActivityCostEstimation");

            migrationBuilder.DropColumn(
                "ValuePercentage",
                "ActivityCostEstimation");

            migrationBuilder.DropColumn(
                "RateType",
                "ActivityCostEstimation");
        }
    }
}
