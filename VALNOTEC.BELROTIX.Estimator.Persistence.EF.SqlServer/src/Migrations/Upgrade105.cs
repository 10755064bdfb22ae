/*
 * An Entity Framework Core migration whose Up step reshapes the schema in a fixed order. It turns
 * two PersistedGrant date columns into text and adds tables for access tags and for activation and
 * registration codes. It also adds "taggable" wrapper tables, each tied to one Proposal, User,
 * ProposalBreakdownStructure or Task row, plus tag-info tables that hold only a component id.
 * Tables are created before any table whose foreign key points at them, so
 * ProposalTaggableComponent and PBSTaggableComponent come before TaskTaggableComponent. All
 * indexes are added last.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    [DbContext(typeof(SqlServerDbContext))]
    [Migration("20200506204900_Upgrade105")]
    public partial class Upgrade105 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This index is created again under the same name at the end of Up with unique set to
            // true. Dropping it first avoids a name clash. Rows that already share a ProposalId
            // will make the later CreateIndex fail.
            migrationBuilder.DropIndex(
                name: "IX_ProposalTravelInfo_ProposalId",
                table: "ProposalTravelInfo");

            // The column changes from nullable datetime2 to a nullable string of at most 255
            // characters. SQL Server converts the existing values in place during the alter, so
            // readers of this column get text rather than DateTime.
            migrationBuilder.AlterColumn<string>(
                name: "Expiration",
                table: "PersistedGrant",
                maxLength: 255,
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2",
                oldNullable: true);

            // No oldNullable is given, so the old column was not nullable, and it stays required
            // as a string.
            migrationBuilder.AlterColumn<string>(
                name: "Creationtime",
                table: "PersistedGrant",
                maxLength: 255,
                nullable: false,
                oldClrType: typeof(DateTime),
                oldType: "datetime2");

            // TagIdentifier is required and TagName is optional. No unique index is added here, so
            // the schema accepts repeated identifiers.
            migrationBuilder.CreateTable(
                name: "AccessTag",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    TagIdentifier = table.Column<string>(maxLength: 255, nullable: false),
                    TagName = table.Column<string>(maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AccessTag", x => x.Id);
                });

            // ActivationCode is a byte array with no length limit and may be null. The table has
            // no foreign keys.
            migrationBuilder.CreateTable(
                name: "Activation",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ActivationCode = table.Column<byte[]>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Activation", x => x.Id);
                });

            // This wraps a Proposal. The unique index on SourceId added later limits it to one
            // wrapper per Proposal.
            migrationBuilder.CreateTable(
                name: "ProposalTaggableComponent",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    SourceId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProposalTaggableComponent", x => x.Id);
                    // Deleting a Proposal cascades to its wrapper. That delete is refused while a
                    // PBSTaggableComponent or TaskTaggableComponent row still points at the
                    // wrapper through its Restrict key.
                    table.ForeignKey(
                        name: "FK_Source_ProposalTaggableComponent_SourceId",
                        column: x => x.SourceId,
                        principalTable: "Proposal",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shape as Activation, holding a nullable byte array under a Guid key.
            migrationBuilder.CreateTable(
                name: "Registration",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    RegistrationCode = table.Column<byte[]>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Registration", x => x.Id);
                });

            // This wraps a User. It is kept one-to-one by the unique index on SourceId created at
            // the end.
            migrationBuilder.CreateTable(
                name: "UserTaggable",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    SourceId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserTaggable", x => x.Id);
                    // Removing a User also removes its wrapper row.
                    table.ForeignKey(
                        name: "FK_User_TaggableUser_SourceId",
                        column: x => x.SourceId,
                        principalTable: "User",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ContainerId is nullable and points back into this same table, so rows form a tree
            // whose roots have a null ContainerId.
            migrationBuilder.CreateTable(
                name: "PBSTaggableComponent",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    SourceId = table.Column<Guid>(nullable: false),
                    ContainerId = table.Column<Guid>(nullable: true),
                    ProposalComponentId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PBSTaggableComponent", x => x.Id);
                    // With Restrict, a parent row cannot be deleted while any child still names it
                    // as container. Children must be removed or re-parented first.
                    table.ForeignKey(
                        name: "Fk_Container_Contained_ContainerId",
                        column: x => x.ContainerId,
                        principalTable: "PBSTaggableComponent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Every row must belong to a ProposalTaggableComponent. That wrapper cannot be
                    // deleted while rows here reference it.
                    table.ForeignKey(
                        name: "FK_Proposal_PBSTaggable_ProposalId",
                        column: x => x.ProposalComponentId,
                        principalTable: "ProposalTaggableComponent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a ProposalBreakdownStructure row cascades here. The unique SourceId
                    // index allows at most one wrapper per structure row.
                    table.ForeignKey(
                        name: "FK_PBS_PBSTaggableComponent_SourceId",
                        column: x => x.SourceId,
                        principalTable: "ProposalBreakdownStructure",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The only data column is ProposalComponentId, and it has no foreign key. The database
            // therefore does not check that the id exists. Its index is not unique, so one
            // component can have many rows.
            migrationBuilder.CreateTable(
                name: "ProposalTagInfo",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ProposalComponentId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProposalTagInfo", x => x.Id);
                });

            // Like ProposalTagInfo, TaggableUserId has no foreign key and is indexed without
            // uniqueness.
            migrationBuilder.CreateTable(
                name: "UserTagInfo",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    TaggableUserId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserTagInfo", x => x.Id);
                });

            // PBSComponentId is stored without a foreign key, so stale ids survive deletion of the
            // PBS wrapper.
            migrationBuilder.CreateTable(
                name: "PBSTagInfo",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    PBSComponentId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PBSTagInfo", x => x.Id);
                });

            // Unlike PBSTaggableComponent, ContainerId is required here. Every task wrapper must
            // sit under a PBSTaggableComponent row.
            migrationBuilder.CreateTable(
                name: "TaskTaggableComponent",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    SourceId = table.Column<Guid>(nullable: false),
                    ContainerId = table.Column<Guid>(nullable: false),
                    ProposalComponentId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TaskTaggableComponent", x => x.Id);
                    // This Restrict key blocks deleting a PBSTaggableComponent that still contains
                    // task wrappers.
                    table.ForeignKey(
                        name: "Fk_Container_TaskTaggables_ContainerId",
                        column: x => x.ContainerId,
                        principalTable: "PBSTaggableComponent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Each task wrapper also names the proposal wrapper directly. This link is
                    // likewise Restrict.
                    table.ForeignKey(
                        name: "FK_Proposal_TaskTaggable_ProposalId",
                        column: x => x.ProposalComponentId,
                        principalTable: "ProposalTaggableComponent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a Task removes its wrapper. The unique SourceId index keeps it
                    // one-to-one.
                    table.ForeignKey(
                        name: "FK_Task_TaskTaggableComponent_SourceId",
                        column: x => x.SourceId,
                        principalTable: "Task",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // TaskComponentId carries no foreign key and gets a non-unique index below.
            migrationBuilder.CreateTable(
                name: "TaskTagInfo",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    TaskComponentId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TaskTagInfo", x => x.Id);
                });

            // This now enforces at most one ProposalTravelInfo row per ProposalId.
            migrationBuilder.CreateIndex(
                name: "IX_ProposalTravelInfo_ProposalId",
                table: "ProposalTravelInfo",
                column: "ProposalId",
                unique: true);

            // This supports finding the children of a container and checking the Restrict
            // self-reference when a parent is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_PBSTaggableComponent_ContainerId",
                table: "PBSTaggableComponent",
                column: "ContainerId");

            migrationBuilder.CreateIndex(
                name: "IX_PBSTaggableComponent_ProposalComponentId",
                table: "PBSTaggableComponent",
                column: "ProposalComponentId");

            // The unique index makes the PBS wrapper one-to-one with its
            // ProposalBreakdownStructure row. A second wrapper for the same source fails on
            // insert.
            migrationBuilder.CreateIndex(
                name: "IX_PBSTaggableComponent_SourceId",
                table: "PBSTaggableComponent",
                column: "SourceId",
                unique: true);

            // The tag-info indexes are plain lookup indexes on columns with no foreign key, so
            // they do not enforce existence or uniqueness.
            migrationBuilder.CreateIndex(
                name: "IX_PBSTagInfo_PBSComponentId",
                table: "PBSTagInfo",
                column: "PBSComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_ProposalTaggableComponent_SourceId",
                table: "ProposalTaggableComponent",
                column: "SourceId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ProposalTagInfo_ProposalComponentId",
                table: "ProposalTagInfo",
                column: "ProposalComponentId");

            // This speeds up the Restrict check from PBSTaggableComponent deletions and lookups of
            // tasks by container.
            migrationBuilder.CreateIndex(
                name: "IX_TaskTaggableComponent_ContainerId",
                table: "TaskTaggableComponent",
                column: "ContainerId");

            migrationBuilder.CreateIndex(
                name: "IX_TaskTaggableComponent_ProposalComponentId",
                table: "TaskTaggableComponent",
                column: "ProposalComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_TaskTaggableComponent_SourceId",
                table: "TaskTaggableComponent",
                column: "SourceId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_TaskTagInfo_TaskComponentId",
                table: "TaskTagInfo",
                column: "TaskComponentId");

            // This keeps UserTaggable one-to-one with User, matching the unique SourceId indexes
            // on the other wrapper tables.
            migrationBuilder.CreateIndex(
                name: "IX_UserTaggable_SourceId",
                table: "UserTaggable",
                column: "SourceId",
                unique: true);

            // This is the last step of Up. It indexes user tag info by TaggableUserId without
            // uniqueness, so a user wrapper can have many rows.
            migrationBuilder.CreateIndex(
                name: "IX_UserTagInfo_TaggableUserId",
                table: "UserTagInfo",
                column: "TaggableUserId");
        }
    }
}
