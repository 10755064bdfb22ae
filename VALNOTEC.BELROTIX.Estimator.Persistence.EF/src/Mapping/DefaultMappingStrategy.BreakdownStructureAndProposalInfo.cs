/*
 * Maps proposal breakdown structure entities and two per-proposal info entities onto named tables,
 * columns and constraints for Entity Framework Core. Each virtual Configure overload receives the
 * EntityTypeBuilder for one entity type. It sets that type's key, its relationships and delete
 * behavior, its table name and its column names, lengths and defaults. The overloads share no
 * state and each one touches only its own builder.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using NodaTime.Text;
using Newtonsoft.Json;
using VALNOTEC.BELROTIX.Estimator.Domain;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        /// <summary>
        /// Attachment rows hang off one breakdown node through PBSDataId, and deleting that node
        /// cascades to its attachments.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<PBSAttachmentContentData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_PBSAttachmentContent");

            builder.HasOne(t => t.ProposalBreakdownStructureData)
                .WithMany(a => a.Attachments)
                .HasForeignKey(fk => fk.PBSDataId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_PBS_PBSAttachment_PBSId");

            builder.ToTable("PBSAttachmentContent");

            builder.Property(t => t.Id).HasColumnName("Id");
            // The property is named PBSDataId but the column is ProposalBreakdownStructureId, so a
            // column rename changes only this line and leaves the foreign key from the
            // relationship above intact.
            builder.Property(t => t.PBSDataId).HasColumnName("ProposalBreakdownStructureId");
            builder.Property(t => t.Type).HasColumnName("Type");
            // AddFileNameColumn receives the column name and 32767 in place of the HasColumnName
            // and HasMaxLength pair used elsewhere.
            builder.Property(t => t.FileName).AddFileNameColumn("FileName", 32767);
            builder.Property(t => t.Size).HasColumnName("Size");
            builder.Property(t => t.Content).HasColumnName("Content");
        }

        /// <summary>
        /// Content rows mirror attachments with the same cascade from their node, but their foreign
        /// key column is named PBSId and they carry no file name.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<PBSContentData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_PBSContent");

            builder.HasOne(t => t.ProposalBreakdownStructureData)
                .WithMany(b => b.ContentData)
                .HasForeignKey(fk => fk.PBSDataId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_Content_PBS_PBSId");

            builder.ToTable("PBSContent");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.PBSDataId).HasColumnName("PBSId");
            builder.Property(t => t.Type).HasColumnName("Type");
            builder.Property(t => t.Size).HasColumnName("Size");
            builder.Property(t => t.Content).HasColumnName("Content");
        }

        public virtual void Configure(EntityTypeBuilder<ProposalBreakdownStructureData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_ProposalBreakdownStructure");

            // Restrict on the self-reference means that deleting a node which still has children
            // fails at the database instead of removing the subtree.
            builder.HasOne(t => t.Parent)
                .WithMany(d => d.Children)
                .HasForeignKey(fk => fk.ParentId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_PBS_ProposalBreakdownStructure_ParentId");

            // Deleting a proposal cascades to its breakdown nodes, and the cascades above carry on
            // to their attachment and content rows.
            builder.HasOne(t => t.ProposalData)
                .WithMany(d => d.ProposalBreakdownStructures)
                .HasForeignKey(fk => fk.ProposalDataId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_ProposalBreakdownStructure_Proposal_ProposalId");

            // This one-to-one puts the foreign key on the assignment's SourceId, so HasForeignKey
            // needs the generic argument to choose that side. No OnDelete is given, so EF Core's
            // convention applies, which depends on whether SourceId is nullable.
            builder.HasOne(t => t.WorkflowPBSAssignment)
                .WithOne(w => w.Source)
                .HasForeignKey<WorkflowStepPBSAssignmentData>(w => w.SourceId)
                .HasConstraintName("FK_WorkflowPBSAssignments_Source_SourceId");

            // Overrides and locks are one-to-many on their own SourceId columns and also leave
            // delete behavior to convention.
            builder.HasMany(t => t.WorkflowPBSOverrides)
                .WithOne(w => w.Source)
                .HasForeignKey(w => w.SourceId)
                .HasConstraintName("FK_WorkflowPBSOverrides_Source_SourceId");

            builder.HasMany(t => t.Locks)
                .WithOne(w => w.PBSData)
                .HasForeignKey(w => w.SourceId)
                .HasConstraintName("FK_PBS_PBSLocks_SourceId");

            builder.ToTable("ProposalBreakdownStructure");

            builder.Property(t => t.Id).HasColumnName("Id");
            // IsRequired(false) makes the column nullable, so a node with a null ParentId is
            // stored with no parent.
            builder.Property(t => t.ParentId).HasColumnName("ParentId").IsRequired(false);
            builder.Property(t => t.ProposalDataId).HasColumnName("ProposalId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
            builder.Property(t => t.SupportEstimates).HasColumnName("SupportEstimates");
        }

        /// <summary>
        /// No relationship to the proposal is set up here, so ProposalDataId is mapped only as a
        /// column.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<ProposalIntegrationInfoData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_ProposalIntegrationInfo");

            builder.ToTable("ProposalIntegrationInfo");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalDataId).HasColumnName("ProposalId");
            builder.Property(t => t.DataServer).HasColumnName("DataServer").HasMaxLength(255);
        }

        public virtual void Configure(EntityTypeBuilder<ProposalGeneralInfoData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_ProposalGeneralInfo");

            builder.ToTable("ProposalGeneralInfo");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalDataId).HasColumnName("ProposalId");
            // IsRequired(true) makes PBSName and TaskIdLabel NOT NULL columns, capped at 255 and
            // 20 characters.
            builder.Property(t => t.PBSName).HasColumnName("PBSName").HasMaxLength(255).IsRequired(true);
            builder.Property(t => t.PBSSortOrder).HasColumnName("PBSSortOrder");
            builder.Property(t => t.ResourceDecimalPrecision).HasColumnName("ResourceDecimalPrecision");
            builder.Property(t => t.BusinessUnit).HasColumnName("BusinessUnit").HasMaxLength(40);
            builder.Property(t => t.CustomerRFQ).HasColumnName("CustomerRFQ").HasMaxLength(40);
            builder.Property(t => t.Manager).HasColumnName("Manager").HasMaxLength(255);
            builder.Property(t => t.Number).HasColumnName("Number").HasMaxLength(255);
            builder.Property(t => t.Status).HasColumnName("Status");
            builder.Property(t => t.TargetPrice).HasColumnName("TargetPrice");
            builder.Property(t => t.TaskIdLabel).HasColumnName("TaskIdLabel").HasMaxLength(20).IsRequired(true);
            builder.Property(t => t.TaskIdSortType).HasColumnName("TaskIdSortType");
            // With a database default, EF Core leaves a property out of the insert when it holds
            // its CLR default. A TextLinkType set to 0 is therefore stored as 1, and FeeBase
            // behaves the same way.
            builder.Property(t => t.TextLinkType).HasColumnName("TextLinkType").HasDefaultValue((byte)1);
            builder.Property(t => t.AccountingCalendarId).HasColumnName("AccountingCalendarId");
            // No column name is given here, so the column takes the property's name by convention.
            // An unset value of 0 is inserted as 160, and the same holds for the precision default
            // of 2 on the next line.
            builder.Property(t => t.DefaultAccountHours).HasDefaultValue(160);
            builder.Property(t => t.EquivalentHeadDecimalPrecision).HasDefaultValue(2);
            builder.Property(t => t.FeeBase).HasColumnName("FeeBase").HasDefaultValue((byte)1);
            builder.Property(t => t.ProfitFee).HasColumnName("ProfitFee");
            builder.Property(t => t.ContractType).HasColumnName("ContractType");
        }
    }
}
