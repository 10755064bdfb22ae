using System;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Upgrade107 : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "PBSLockObject");

            migrationBuilder.DropTable(
                name: "ResourceAliasLockObject");

            migrationBuilder.DropTable(
                name: "ResourceEstimateLockObject");

            migrationBuilder.DropTable(
                name: "TaskLockObject");

            migrationBuilder.DropTable(
                name: "TravelEstimateLockObject");

            migrationBuilder.DropTable(
                name: "TravelLockObject");

            migrationBuilder.DropTable(
                name: "WorkflowAdmin");

            migrationBuilder.DropTable(
                name: "WorkflowPBSAssociatedUserOverride");

            migrationBuilder.DropTable(
                name: "WorkflowStepAssociatedUser");

            migrationBuilder.DropTable(
                name: "WorkflowStepPBSAssignment");

            migrationBuilder.DropTable(
                name: "WorkflowStepTaskAssignment");

            migrationBuilder.DropTable(
                name: "WorkflowTaskAssociatedUserOverride");

            migrationBuilder.DropTable(
                name: "EntityLock");

            migrationBuilder.DropTable(
                name: "WorkflowStepPBSOverride");

            migrationBuilder.DropTable(
                name: "WorkflowStepTaskOverride");

            migrationBuilder.DropTable(
                name: "WorkflowStep");

            migrationBuilder.DropTable(
                name: "Workflow");

            migrationBuilder.DropIndex(
                name: "IX_ProposalNameIsTemplate",
                table: "Proposal");

            migrationBuilder.DropIndex(
                name: "IX_ProposalNameVersion",
                table: "Proposal");

            migrationBuilder.DropColumn(
                name: "IsTemplate",
                table: "Proposal");

            migrationBuilder.AlterColumn<string>(
                name: "Version",
                table: "Proposal",
                type: "nvarchar(20)",
                maxLength: 20,
                nullable: false,
                oldClrType: typeof(string),
                oldType: "nvarchar(20)",
                oldMaxLength: 20,
                oldNullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_ProposalNameVersion",
                table: "Proposal",
                columns: new[] { "Name", "Version" },
                unique: true);
        }
    }
}
