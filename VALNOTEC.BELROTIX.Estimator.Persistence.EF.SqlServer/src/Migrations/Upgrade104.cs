/*
 * Applies an Entity Framework Core schema change to the SQL Server database behind
 * SqlServerDbContext, and the attribute's migration id sets where it runs in the migration
 * history. Up drops the ProposalUserData table and makes Rate nullable on two expense tables. It
 * then adds third rate and quantity columns, binary Rates blobs, rate-table settings and flag
 * columns, and creates two per-proposal tables, ProposalLastAccess and ProposalLastUpdate. Down
 * undoes these steps and rebuilds ProposalUserData with its composite key, but none of the rows
 * that Up dropped come back.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    [DbContext(typeof(SqlServerDbContext))]
    [Migration("20200208004738_Upgrade104")]
    public partial class Upgrade104 : Migration
    {
        /// <summary>
        /// Runs when the migration is applied, executing each operation in the order listed against
        /// the existing schema.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards its rows, and nothing later in this method reads or
            // moves them.
            migrationBuilder.DropTable(
                name: "ProposalUserData");

            // Only nullability changes; oldClrType records that the column was already double, so
            // stored values keep their type and contents.
            migrationBuilder.AlterColumn<double>(
                name: "Rate",
                table: "TravelRateTableElementExpense",
                nullable: true,
                oldClrType: typeof(double));

            // A nullable new column needs no default: every existing row simply gets NULL.
            migrationBuilder.AddColumn<double>(
                name: "Rate3",
                table: "TravelRateTableElementExpense",
                nullable: true);

            // A non-nullable column added to a table that may already hold rows must have a
            // default, so each existing row starts as false.
            migrationBuilder.AddColumn<bool>(
                name: "IsRate3Override",
                table: "TravelRateTableElementExpense",
                nullable: false,
                defaultValue: false);

            // byte[] with no length limit maps to varbinary(max) on SQL Server; this and the next
            // two blob columns start NULL for existing rows.
            migrationBuilder.AddColumn<byte[]>(
                name: "Rates",
                table: "TravelRateTableElementExpense",
                nullable: true);

            migrationBuilder.AddColumn<byte[]>(
                name: "Rates2",
                table: "TravelRateTableElementExpense",
                nullable: true);

            migrationBuilder.AddColumn<byte[]>(
                name: "Rates3",
                table: "TravelRateTableElementExpense",
                nullable: true);

            // Existing rate tables are filled with 28.0 so the NOT NULL constraint holds for rows
            // created before this column.
            migrationBuilder.AddColumn<double>(
                name: "DaysPerMonth",
                table: "TravelRateTable",
                nullable: false,
                defaultValue: 28.0);

            migrationBuilder.AddColumn<bool>(
                name: "EnableMonthlyRentalCarQuantity",
                table: "TravelRateTable",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "EnableMonthlyRentalCarRate",
                table: "TravelRateTable",
                nullable: false,
                defaultValue: false);

            // byte maps to SQL Server tinyint; existing rows get 0.
            migrationBuilder.AddColumn<byte>(
                name: "Timescale",
                table: "TravelRateTable",
                nullable: false,
                defaultValue: (byte)0);

            // Same nullability change as on TravelRateTableElementExpense, applied to the
            // estimate-side Rate column.
            migrationBuilder.AlterColumn<double>(
                name: "Rate",
                table: "TravelEstimateExpense",
                nullable: true,
                oldClrType: typeof(double));

            migrationBuilder.AddColumn<double>(
                name: "Quantity3",
                table: "TravelEstimateExpense",
                nullable: true);

            migrationBuilder.AddColumn<double>(
                name: "Rate3",
                table: "TravelEstimateExpense",
                nullable: true);

            // Every proposal that already exists gets DateType 3, not 0, when the column is added.
            migrationBuilder.AddColumn<byte>(
                name: "DateType",
                table: "Proposal",
                nullable: false,
                defaultValue: (byte)3);

            migrationBuilder.AddColumn<bool>(
                name: "IsOverride",
                table: "IndirectRateTable",
                nullable: false,
                defaultValue: false);

            // SaveDateTime is held as text of up to 255 characters rather than as a date type.
            migrationBuilder.CreateTable(
                name: "ProposalLastAccess",
                columns: table => new
                {
                    ProposalId = table.Column<Guid>(nullable: false),
                    UserId = table.Column<Guid>(nullable: false),
                    SaveDateTime = table.Column<string>(maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    // The key is ProposalId alone, so the table holds at most one row per
                    // proposal, whichever user it names.
                    table.PrimaryKey("PK_ProposalLastAccess", x => x.ProposalId);
                    // Deleting a proposal deletes its access row with it.
                    table.ForeignKey(
                        name: "FK_ProposalLastAccess_Proposal_ProposalId",
                        column: x => x.ProposalId,
                        principalTable: "Proposal",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict blocks deleting a user while any access row still points at that
                    // user.
                    table.ForeignKey(
                        name: "FK_ProposalLastAccess_User_UserId",
                        column: x => x.UserId,
                        principalTable: "User",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // UserId is nullable here, unlike in ProposalLastAccess, and UserDetails is a required
            // text column beside it.
            migrationBuilder.CreateTable(
                name: "ProposalLastUpdate",
                columns: table => new
                {
                    ProposalId = table.Column<Guid>(nullable: false),
                    SaveDateTime = table.Column<string>(maxLength: 255, nullable: false),
                    UserId = table.Column<Guid>(nullable: true),
                    UserDetails = table.Column<string>(maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    // As with the access table, one row per proposal, so each later save replaces
                    // the earlier record rather than adding another.
                    table.PrimaryKey("PK_ProposalLastUpdate", x => x.ProposalId);
                    table.ForeignKey(
                        name: "FK_ProposalLastUpdate_Proposal_ProposalId",
                        column: x => x.ProposalId,
                        principalTable: "Proposal",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // SetNull is possible only because UserId is nullable: deleting a user keeps
                    // the update row and clears its user link, leaving UserDetails as the
                    // remaining record.
                    table.ForeignKey(
                        name: "FK_ProposalLastUpdate_User_UserId",
                        column: x => x.UserId,
                        principalTable: "User",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // UserId gets its own index because the foreign key column is not covered by the
            // primary key, which is ProposalId only.
            migrationBuilder.CreateIndex(
                name: "IX_ProposalLastAccess_UserId",
                table: "ProposalLastAccess",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_ProposalLastUpdate_UserId",
                table: "ProposalLastUpdate",
                column: "UserId");
        }

        /// <summary>
        /// Reverts Up, leaving the schema as it was before this migration.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The two new tables are dropped first, which discards the access and update records
            // they hold.
            migrationBuilder.DropTable(
                name: "ProposalLastAccess");

            migrationBuilder.DropTable(
                name: "ProposalLastUpdate");

            // Each dropped column loses its stored values; applying Up again brings them back as
            // NULL or their defaults.
            migrationBuilder.DropColumn(
                name: "Rate3",
                table: "TravelRateTableElementExpense");

            migrationBuilder.DropColumn(
                name: "IsRate3Override",
                table: "TravelRateTableElementExpense");

            migrationBuilder.DropColumn(
                name: "Rates",
                table: "TravelRateTableElementExpense");

            migrationBuilder.DropColumn(
                name: "Rates2",
                table: "TravelRateTableElementExpense");

            migrationBuilder.DropColumn(
                name: "Rates3",
                table: "TravelRateTableElementExpense");

            migrationBuilder.DropColumn(
                name: "DaysPerMonth",
                table: "TravelRateTable");

            migrationBuilder.DropColumn(
                name: "EnableMonthlyRentalCarQuantity",
                table: "TravelRateTable");

            migrationBuilder.DropColumn(
                name: "EnableMonthlyRentalCarRate",
                table: "TravelRateTable");

            migrationBuilder.DropColumn(
                name: "Timescale",
                table: "TravelRateTable");

            migrationBuilder.DropColumn(
                name: "Quantity3",
                table: "TravelEstimateExpense");

            migrationBuilder.DropColumn(
                name: "Rate3",
                table: "TravelEstimateExpense");

            migrationBuilder.DropColumn(
                name: "DateType",
                table: "Proposal");

            migrationBuilder.DropColumn(
                name: "IsOverride",
                table: "IndirectRateTable");

            // Restoring NOT NULL fails on SQL Server if any row still holds a NULL Rate, so such
            // rows must be given values before Down can run.
            migrationBuilder.AlterColumn<double>(
                name: "Rate",
                table: "TravelRateTableElementExpense",
                nullable: false,
                oldClrType: typeof(double),
                oldNullable: true);

            migrationBuilder.AlterColumn<double>(
                name: "Rate",
                table: "TravelEstimateExpense",
                nullable: false,
                oldClrType: typeof(double),
                oldNullable: true);

            // The table comes back with its former shape but no rows, because Up dropped the data.
            migrationBuilder.CreateTable(
                name: "ProposalUserData",
                columns: table => new
                {
                    UserId = table.Column<Guid>(nullable: false),
                    ProposalId = table.Column<Guid>(nullable: false),
                    UserRole = table.Column<string>(maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    // The composite key allows one row for each pair of user and proposal, so a
                    // user can appear in many proposals and a proposal can have many users.
                    table.PrimaryKey("PK_ProposalUserData", x => new { x.UserId, x.ProposalId });
                    // Cascade removes a proposal's user rows when the proposal is deleted, while
                    // the next key uses Restrict to block deleting a referenced user.
                    table.ForeignKey(
                        name: "FK_ProposalUserData_Proposal_ProposalId",
                        column: x => x.ProposalId,
                        principalTable: "Proposal",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProposalUserData_User_UserId",
                        column: x => x.UserId,
                        principalTable: "User",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Rebuilds the UserId index that was dropped along with the table in Up.
            migrationBuilder.CreateIndex(
                name: "IX_ProposalUserData_UserId",
                table: "ProposalUserData",
                column: "UserId");
        }
    }
}
