/*
 * Reverses the Upgrade105 schema change. It drops the tag, activation and registration tables and
 * converts two PersistedGrant columns from nullable strings of up to 255 characters back to
 * datetime2. It also drops and recreates the ProposalTravelInfo index on ProposalId.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Upgrade105 : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in this order, with the tag-info tables before the component and
            // AccessTag tables. If foreign keys link them, SQL Server accepts each drop only once
            // no remaining table references it.
            migrationBuilder.DropTable(name: "Activation");

            migrationBuilder.DropTable(name: "PBSTagInfo");

            migrationBuilder.DropTable(name: "ProposalTagInfo");

            migrationBuilder.DropTable(name: "Registration");

            migrationBuilder.DropTable(name: "TaskTagInfo");

            migrationBuilder.DropTable(name: "UserTagInfo");

            migrationBuilder.DropTable(name: "TaskTaggableComponent");

            migrationBuilder.DropTable(name: "AccessTag");

            migrationBuilder.DropTable(name: "UserTaggable");

            migrationBuilder.DropTable(name: "PBSTaggableComponent");

            migrationBuilder.DropTable(name: "ProposalTaggableComponent");

            migrationBuilder.DropIndex(
                name: "IX_ProposalTravelInfo_ProposalId",
                table: "ProposalTravelInfo");

            // SQL Server converts each stored string to datetime2, so a value that does not parse
            // as a date makes this ALTER fail.
            migrationBuilder.AlterColumn<DateTime>(
                name: "Expiration",
                table: "PersistedGrant",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(string),
                oldMaxLength: 255,
                oldNullable: true);

            // Creationtime becomes non-nullable, so any row still holding null stops the
            // conversion.
            migrationBuilder.AlterColumn<DateTime>(
                name: "Creationtime",
                table: "PersistedGrant",
                type: "datetime2",
                nullable: false,
                oldClrType: typeof(string),
                oldMaxLength: 255,
                oldNullable: true);

            // The index is recreated under the same name on the single ProposalId column.
            migrationBuilder.CreateIndex(
                name: "IX_ProposalTravelInfo_ProposalId",
                table: "ProposalTravelInfo",
                column: "ProposalId");
        }
    }
}
