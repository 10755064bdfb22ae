/*
 * Drops a long, fixed list of tables from the estimator's SQL Server database, with one DropTable
 * call per table inside a single Down override. Entity Framework Core calls Down when this
 * migration is rolled back, such as when the database is updated to the state before it. Nothing
 * is returned and no rows are kept, so all data in these tables is lost. The order of the calls is
 * the only rule the code relies on: a table that another table still references through a foreign
 * key must be dropped after that other table.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// The drops run strictly from top to bottom. Each call becomes a DROP TABLE statement for
        /// the named table with no existence check, so if a listed table is already gone, that
        /// statement fails and the exception ends the rollback at that point.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The field-info, event-info, follower and reply tables come first. If a table is
            // moved below one that it references by foreign key, SQL Server rejects the drop of
            // the referenced table, because a constraint would still point at it.
            migrationBuilder.DropTable(
                name: "AliasLocalResourceFieldInfo");

            migrationBuilder.DropTable(
                name: "AliasResourceFieldInfo");

            migrationBuilder.DropTable(
                name: "DefaultResourceFieldInfo");

            migrationBuilder.DropTable(
                name: "DefaultTravelExpenseResourceFieldInfo");

            migrationBuilder.DropTable(
                name: "DefaultTravelResourceFieldInfo");

            migrationBuilder.DropTable(
                name: "ImportReport");

            migrationBuilder.DropTable(
                name: "IndirectRate");

            migrationBuilder.DropTable(
                name: "Notification");

            migrationBuilder.DropTable(
                name: "PBSAttachmentContent");

            migrationBuilder.DropTable(
                name: "PBSContent");

            migrationBuilder.DropTable(
                name: "PBSEventInfo");

            migrationBuilder.DropTable(
                name: "PBSFollower");

            migrationBuilder.DropTable(
                name: "PBSReply");

            migrationBuilder.DropTable(
                name: "ProposalEventInfo");

            migrationBuilder.DropTable(
                name: "ProposalFollower");

            migrationBuilder.DropTable(
                name: "ProposalGeneralInfo");

            migrationBuilder.DropTable(
                name: "ProposalIntegrationInfo");

            migrationBuilder.DropTable(
                name: "ProposalNotes");

            migrationBuilder.DropTable(
                name: "ProposalReply");

            migrationBuilder.DropTable(
                name: "ProposalText");

            migrationBuilder.DropTable(
                name: "ProposalTravelInfo");

            migrationBuilder.DropTable(
                name: "RateBandTableElement");

            migrationBuilder.DropTable(
                name: "ResourceEstimateDiscreteValue");

            migrationBuilder.DropTable(
                name: "SecurityRolePermission");

            migrationBuilder.DropTable(
                name: "SystemEventInfo");

            migrationBuilder.DropTable(
                name: "SystemFollower");

            migrationBuilder.DropTable(
                name: "SystemReply");

            migrationBuilder.DropTable(
                name: "TaskAttachmentContent");

            migrationBuilder.DropTable(
                name: "TaskContent");

            migrationBuilder.DropTable(
                name: "TaskCustomFieldValue");

            migrationBuilder.DropTable(
                name: "TaskEventInfo");

            migrationBuilder.DropTable(
                name: "TaskFollower");

            migrationBuilder.DropTable(
                name: "TaskReply");

            migrationBuilder.DropTable(
                name: "TravelEstimateDiscreteValue");

            migrationBuilder.DropTable(
                name: "TravelEstimateExpense");

            migrationBuilder.DropTable(
                name: "TravelExpenseLocalResourceFieldInfo");

            migrationBuilder.DropTable(
                name: "TravelExpenseResourceFieldInfo");

            migrationBuilder.DropTable(
                name: "TravelLocalResourceFieldInfo");

            migrationBuilder.DropTable(
                name: "TravelResourceFieldInfo");

            migrationBuilder.DropTable(
                name: "Version");

            migrationBuilder.DropTable(
                name: "WhatIfReport");

            // From here the list reaches tables whose related tables have already been dropped.
            // For example, PBSComment follows PBSReply and ProposalComment follows ProposalReply.
            // If a reply table holds a foreign key to its comment table, this relative order
            // removes that constraint before the comment table is dropped.
            migrationBuilder.DropTable(
                name: "DirectRateTableElement");

            migrationBuilder.DropTable(
                name: "TravelRateTableElementExpense");

            migrationBuilder.DropTable(
                name: "IndirectRateTableElement");

            migrationBuilder.DropTable(
                name: "PBSComment");

            migrationBuilder.DropTable(
                name: "ProposalComment");

            migrationBuilder.DropTable(
                name: "ResourceEstimate");

            migrationBuilder.DropTable(
                name: "SystemComment");

            migrationBuilder.DropTable(
                name: "TaskCustomFieldDefinitionListValue");

            migrationBuilder.DropTable(
                name: "TaskComment");

            migrationBuilder.DropTable(
                name: "TravelEstimate");

            migrationBuilder.DropTable(
                name: "TravelExpense");

            migrationBuilder.DropTable(
                name: "LocalResourceCustomFieldValue");

            migrationBuilder.DropTable(
                name: "ResourceFieldValue");

            migrationBuilder.DropTable(
                name: "DirectRateTable");

            migrationBuilder.DropTable(
                name: "TravelRateTableElement");

            migrationBuilder.DropTable(
                name: "PBSActivity");

            migrationBuilder.DropTable(
                name: "ProposalActivity");

            migrationBuilder.DropTable(
                name: "ResourceAlias");

            migrationBuilder.DropTable(
                name: "SystemActivity");

            migrationBuilder.DropTable(
                name: "TaskCustomFieldDefinition");

            // User is dropped after the comment, reply, follower and activity tables. Any table
            // that refers to User by foreign key has to be dropped above this line.
            migrationBuilder.DropTable(
                name: "User");

            migrationBuilder.DropTable(
                name: "TaskActivity");

            migrationBuilder.DropTable(
                name: "Curve");

            migrationBuilder.DropTable(
                name: "TravelExpenseDefinition");

            migrationBuilder.DropTable(
                name: "Travel");

            migrationBuilder.DropTable(
                name: "LocalResourceCustomField");

            migrationBuilder.DropTable(
                name: "ResourceField");

            migrationBuilder.DropTable(
                name: "IndirectRateTable");

            migrationBuilder.DropTable(
                name: "RateBandTable");

            migrationBuilder.DropTable(
                name: "TravelRateTable");

            migrationBuilder.DropTable(
                name: "SecurityRole");

            // Task is dropped only after TaskComment, TaskActivity, TaskContent,
            // TaskCustomFieldValue and the other Task-prefixed tables above it. Any of those that
            // reference Task are therefore already gone when this statement runs.
            migrationBuilder.DropTable(
                name: "Task");

            migrationBuilder.DropTable(
                name: "CurveLibrary");

            migrationBuilder.DropTable(
                name: "TravelExpenseDefinitionLibrary");

            migrationBuilder.DropTable(
                name: "Destination");

            migrationBuilder.DropTable(
                name: "IndirectPool");

            migrationBuilder.DropTable(
                name: "RateBand");

            // Resource is dropped after ResourceAlias, ResourceEstimate and the resource field
            // tables above it, and before ResourceLibrary. This leaves the library tables for the
            // final lines.
            migrationBuilder.DropTable(
                name: "Resource");

            migrationBuilder.DropTable(
                name: "ResourceFieldLibrary");

            migrationBuilder.DropTable(
                name: "ProposalBreakdownStructure");

            migrationBuilder.DropTable(
                name: "DestinationLibrary");

            migrationBuilder.DropTable(
                name: "IndirectPoolLibrary");

            migrationBuilder.DropTable(
                name: "RateBandLibrary");

            migrationBuilder.DropTable(
                name: "ResourceLibrary");

            // Proposal is the last table dropped. A new table that references it, either directly
            // or through ProposalBreakdownStructure, needs its own drop placed above this one.
            migrationBuilder.DropTable(
                name: "Proposal");
        }
    }
}
