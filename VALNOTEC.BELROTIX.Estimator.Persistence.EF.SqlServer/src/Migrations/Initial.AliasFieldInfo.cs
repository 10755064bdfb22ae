using VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Initial : Migration
    {
        private void UpAliasFieldInfo(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "AliasLocalResourceFieldInfo",
                columns: table => new
                {
                    ResourceAliasId = table.Column<int>(nullable: false),
                    DefinitionId = table.Column<int>(nullable: false),
                    ValueId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AliasLocalResourceFieldInfo", x => new { x.ResourceAliasId, x.DefinitionId });
                    table.ForeignKey(
                        name: "FK_AliasLocalResourceFieldInfo_LocalResourceCustomField_DefId",
                        column: x => x.DefinitionId,
                        principalTable: "LocalResourceCustomField",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_AliasLocalResourceFieldInfo_LocalResourceCustomFldVal_ValueId",
                        column: x => x.ValueId,
                        principalTable: "LocalResourceCustomFieldValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_AliasLocalResourceFieldInfo_ResourceAlias_ResourceAliasId",
                        column: x => x.ResourceAliasId,
                        principalTable: "ResourceAlias",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AliasResourceFieldInfo",
                columns: table => new
                {
                    ResourceAliasId = table.Column<int>(nullable: false),
                    DefinitionId = table.Column<int>(nullable: false),
                    ValueId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AliasResourceFieldInfo", x => new { x.ResourceAliasId, x.DefinitionId });
                    table.ForeignKey(
                        name: "FK_AliasResourceFieldInfo_ResourceAlias_ResourceAliasId",
                        column: x => x.ResourceAliasId,
                        principalTable: "ResourceAlias",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AliasResourceFieldInfo_ResourceField_ResourceFieldId",
                        column: x => x.DefinitionId,
                        principalTable: "ResourceField",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_AliasResourceFieldInfo_ResourceFieldVal_ResourceFieldValueId",
                        column: x => x.ValueId,
                        principalTable: "ResourceFieldValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });
        }
    }
}
