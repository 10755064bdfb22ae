/*
 * EF Core migration that reshapes how proposals reach contact data and adds a table linking
 * proposals to users. Up drops the discriminator and ProposalId columns on ContactInformation,
 * ClaimInformation and Address, renames one ContactInformation column, and gives Proposal a
 * two-column foreign key into ContactInformation. It then creates ProposalUserData. Down undoes
 * these steps in roughly reverse order, so dependent objects are removed before what they depend
 * on.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

// ReSharper disable once CheckNamespace
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.SqlServer.Migrations
{
    public partial class Upgrade101 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The index is dropped first, ahead of the column changes; Down recreates it as its
            // final step.
            migrationBuilder.DropIndex("IX_ContactInformation_Address_ProposalId", "ContactInformation");
            migrationBuilder.DropColumn("Discriminator", "ContactInformation");
            migrationBuilder.DropColumn("Discriminator", "ClaimInformation");
            migrationBuilder.DropColumn("ProposalId", "ClaimInformation");
            migrationBuilder.DropColumn("Discriminator", "Address");
            migrationBuilder.DropColumn("ProposalId", "Address");
            // Only the name changes, so existing values and the column's type carry over to the
            // new name.
            migrationBuilder.RenameColumn("MailingAddressEmployee_Email", "ContactInformation", "MailingAddressEmployee_SameAsLegalAddress");
            // Both new columns are nullable, so existing Proposal rows stay valid with no contact
            // link.
            migrationBuilder.AddColumn<Guid>("ContactInformationProposalId", "Proposal", type: "uniqueidentifier", nullable: true);
            migrationBuilder.AddColumn<Guid>("ContactInformationAddressProposalId", "Proposal", type: "uniqueidentifier", nullable: true);
            migrationBuilder.CreateIndex("IX_Proposal_ContactInformationProposalId_ContactInformationAddre~", "Proposal", new[] { "ContactInformationProposalId", "ContactInformationAddressProposalId" });
            // The referenced pair (ProposalId, Address_ProposalId) is matched to the new columns
            // by position. Restrict makes deleting a ContactInformation row that a proposal still
            // points to fail. The index just above covers the same column pair in the same order.
            migrationBuilder.AddForeignKey("FK_Proposal_ContactInformation_ContactInformationProposalId_Con~", "Proposal", new[] { "ContactInformationProposalId", "ContactInformationAddressProposalId" }, "ContactInformation", principalColumns: new[] { "ProposalId", "Address_ProposalId" }, onDelete: ReferentialAction.Restrict);
            migrationBuilder.CreateTable(
                "ProposalUserData",
                table => new
                {
                    ProposalId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    UserId = table.Column<Guid>(type: "uniqueidentifier", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key lets a user be linked to a given proposal at most once.
                    table.PrimaryKey("PK_ProposalUserData", x => new { x.ProposalId, x.UserId });
                    // Deleting a proposal removes its user links, while deleting a user who still
                    // has links fails under Restrict.
                    table.ForeignKey("FK_ProposalUserData_Proposal_ProposalId", x => x.ProposalId, "Proposal", "Id", onDelete: ReferentialAction.Cascade);
                    table.ForeignKey("FK_ProposalUserData_User_UserId", x => x.UserId, "User", "Id", onDelete: ReferentialAction.Restrict);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key is dropped before its index and columns because it depends on them.
            migrationBuilder.DropTable("ProposalUserData");
            migrationBuilder.DropForeignKey("FK_Proposal_ContactInformation_ContactInformationProposalId_Con~", "Proposal");
            migrationBuilder.DropIndex("IX_Proposal_ContactInformationProposalId_ContactInformationAddre~", "Proposal");
            migrationBuilder.DropColumn("ContactInformationProposalId", "Proposal");
            migrationBuilder.DropColumn("ContactInformationAddressProposalId", "Proposal");
            // Columns restored as non-nullable need a default to fill existing rows, so every row
            // gets the same fixed value rather than whatever it held before Up.
            migrationBuilder.AddColumn<string>("Discriminator", "ContactInformation", nullable: false, defaultValue: "Main");
            migrationBuilder.AddColumn<string>("Discriminator", "ClaimInformation", nullable: false, defaultValue: "Applicant");
            migrationBuilder.AddColumn<Guid>("ProposalId", "ClaimInformation", nullable: false, defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));
            migrationBuilder.AddColumn<string>("Discriminator", "Address", nullable: false, defaultValue: "Present");
            migrationBuilder.AddColumn<Guid>("ProposalId", "Address", nullable: false, defaultValue: new Guid("00000000-0000-0000-0000-000000000000"));
            migrationBuilder.RenameColumn("MailingAddressEmployee_SameAsLegalAddress", "ContactInformation", "MailingAddressEmployee_Email");
            migrationBuilder.CreateIndex("IX_ContactInformation_Address_ProposalId", "ContactInformation", new[] { "Address_ProposalId" });
        }
    }
}
