/*
 * Creates four link tables that record which access tags apply to which proposal components,
 * users, PBS components and task components. Each table holds only a pair of GUIDs, keyed on the
 * pair, with a foreign key to AccessTag and one to the matching taggable table. Both foreign keys
 * cascade, so a link row is removed when either side is deleted. AccessTag and the four taggable
 * tables must already exist when Up runs, since every constraint points at them.
 */
using System;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    [DbContext(typeof(SqlServerDbContext))]
    [Migration("20200506204900_Upgrade105")]
    public partial class Upgrade105 : Migration
    {
        /// <summary>
        /// None of the new tables references another, so their order here does not matter. Only the
        /// tables they point at must exist first.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "ProposalTagInfos",
                columns: table => new
                {
                    TagId = table.Column<Guid>(nullable: false),
                    ProposalComponentId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key lets a tag be attached to a given component once. With tag
                    // T and component P, a second insert of (T, P) fails, while (T, Q) succeeds.
                    // TagId leads the key, so the key serves lookups by tag.
                    table.PrimaryKey("PK_ProposalTagInfo", x => new { x.TagId, x.ProposalComponentId });
                    // Deleting a proposal component removes all of its tag links.
                    table.ForeignKey(
                        name: "FK_Component_ProposalTagInfos_ComponentId",
                        column: x => x.ProposalComponentId,
                        principalTable: "ProposalTaggableComponent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an AccessTag row removes its links here and, through the matching
                    // keys below, in the other three tables as well.
                    table.ForeignKey(
                        name: "FK_Tag_ProposalTagInfos_TagId",
                        column: x => x.TagId,
                        principalTable: "AccessTag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "UserTagInfos",
                columns: table => new
                {
                    TagId = table.Column<Guid>(nullable: false),
                    TaggableUserId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    // Same pair rule as the proposal links, keyed on tag and user.
                    table.PrimaryKey("PK_UserTagInfo", x => new { x.TagId, x.TaggableUserId });
                    table.ForeignKey(
                        name: "FK_Tag_UserTags_TagId",
                        column: x => x.TagId,
                        principalTable: "AccessTag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // The principal is UserTaggable, so a user needs a row there before it can be
                    // tagged.
                    table.ForeignKey(
                        name: "FK_TaggableUser_TagInfos_TaggableUserId",
                        column: x => x.TaggableUserId,
                        principalTable: "UserTaggable",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PBSTagInfos",
                columns: table => new
                {
                    TagId = table.Column<Guid>(nullable: false),
                    PBSComponentId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    // One row per tag and PBS component pair.
                    table.PrimaryKey("PK_PBSTagInfo", x => new { x.TagId, x.PBSComponentId });
                    table.ForeignKey(
                        name: "FK_Component_PBSTagInfos_ComponentId",
                        column: x => x.PBSComponentId,
                        principalTable: "PBSTaggableComponent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Tag_PBSTagInfos_TagId",
                        column: x => x.TagId,
                        principalTable: "AccessTag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TaskTagInfos",
                columns: table => new
                {
                    TagId = table.Column<Guid>(nullable: false),
                    TaskComponentId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    // One row per tag and task component pair.
                    table.PrimaryKey("PK_TaskTagInfo", x => new { x.TagId, x.TaskComponentId });
                    table.ForeignKey(
                        name: "FK_Component_TaskTagInfos_ComponentId",
                        column: x => x.TaskComponentId,
                        principalTable: "TaskTaggableComponent",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Removing a tag drops its task links with it.
                    table.ForeignKey(
                        name: "FK_Tag_TaskTagInfos_TagId",
                        column: x => x.TagId,
                        principalTable: "AccessTag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
