/*
 * Sets up Entity Framework Core mappings for travel resource field links, users, the two version
 * tables, what-if reports and two workflow PBS tables. Each virtual Configure overload takes the
 * builder for one entity type and sets its key and constraint names, its relationships with their
 * delete behavior, its table and its column names and limits. The overloads share no state and do
 * not call each other. AddNameColumn and AddTimestampColumn come from the statically imported
 * MappingExtensions.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

using static VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping.MappingExtensions;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        public virtual void Configure(EntityTypeBuilder<TravelResourceFieldInfoData> builder)
        {
            // The composite key lets a travel link each resource field only once, and the chosen
            // value is not part of the key. So a travel holds a single value per field, and adding
            // the same travel and field pair twice fails on save.
            builder.HasKey(t => new { t.TravelId, t.ResourceFieldId }).HasName("PK_TravelResourceFieldInfo");

            // Cascade removes a travel's link rows together with the travel. The two Restrict
            // relations below block deleting a resource field or value while any travel still
            // links to it.
            builder.HasOne(t => t.Travel).WithMany(p=>p.ResourceFields).HasForeignKey(fk => fk.TravelId)
                .HasConstraintName("FK_TravelResourceFieldInfo_Travel_TravelId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.HasOne(t => t.ResourceField).WithMany(p=>p.TravelResourceFields).HasForeignKey(fk => fk.ResourceFieldId)
                .HasConstraintName("FK_TravelResourceFieldInfo_ResourceField_ResourceFieldId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(t=>t.ResourceFieldValue).WithMany(p=>p.TravelResourceFields).HasForeignKey(fk => fk.ResourceFieldValueId)
                .HasConstraintName("FK_TravelResourceFieldInfo_ResourceFldValue_ResourceFldValueId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("TravelResourceFieldInfo");

            builder.Property(t => t.TravelId).HasColumnName("TravelId").IsRequired();
            // The property and column names differ here. ResourceFieldId is stored as
            // DefinitionId, and ResourceFieldValueId is stored as ValueId, so raw SQL must use the
            // column names.
            builder.Property(t => t.ResourceFieldId).HasColumnName("DefinitionId").IsRequired();
            // Because the value id is required, a link row cannot be saved without a value.
            builder.Property(t => t.ResourceFieldValueId).HasColumnName("ValueId").IsRequired();
        }

        public virtual void Configure(EntityTypeBuilder<UserData> builder)
        {
            builder.HasKey(u => u.Id).HasName("PK_User");

            // Restrict blocks deleting a security role while any user still references it.
            builder.HasOne(t => t.SecurityRole)
                .WithMany(d => d.UserData)
                .HasForeignKey(fk => fk.SecurityRoleId)
                .HasConstraintName("FK_User_SecurityRole_SecurityRoleId")
                .OnDelete(DeleteBehavior.Restrict);

            // This cascade and the next three remove the user's PBS and task overrides, workflow
            // admin rows and workflow associated-user rows when the user is deleted. The user side
            // of WorkflowPBSAssociatedUserOverrideData is mapped here, not in that entity's own
            // overload.
            builder.HasMany(u => u.WorkflowPBSAssociatedUserOverrides).WithOne(a => a.User).HasForeignKey(a => a.UserId)
                .HasConstraintName("FK_WorkflowPBSAssociatedUserOverrides_User_UserId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.HasMany(u => u.WorkflowTaskAssociatedUserOverrides).WithOne(a => a.User).HasForeignKey(a => a.UserId)
                .HasConstraintName("FK_WorkflowTaskAssociatedUserOverrides_User_UserId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.HasMany(u => u.WorkflowAdmins).WithOne(a => a.User).HasForeignKey(a => a.UserId)
                .HasConstraintName("FK_WorkflowAdmins_User_UserId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.HasMany(u => u.WorkflowAssociatedUsers).WithOne(a => a.User).HasForeignKey(a => a.UserId)
                .HasConstraintName("FK_WorkflowAssociatedUsers_User_UserId")
                .OnDelete(DeleteBehavior.Cascade);

            // Unlike the workflow rows, entity locks use Restrict. A user who still holds locks
            // cannot be deleted until those lock rows are removed.
            builder.HasMany(u => u.EntityLocks).WithOne(l => l.User).HasForeignKey(l => l.UserId)
                .HasConstraintName("FK_EntityLocks_User_UserId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("User");

            builder.Property(u => u.Id).HasColumnName("Id");
            builder.Property(u => u.Email).HasColumnName("Email").HasMaxLength(255).IsRequired();
            // Name is mapped through the shared AddNameColumn helper, with 255 passed as its
            // length argument, rather than through HasColumnName.
            builder.Property(u => u.Name).AddNameColumn("Name", 255);
            builder.Property(u => u.Password).HasColumnName("Password");
            builder.Property(u => u.Salt).HasColumnName("Salt");
            builder.Property(u => u.LastLogin).HasColumnName("LastLogin");
            builder.Property(u => u.LoginCount).HasColumnName("LoginCount");
            builder.Property(u => u.Disabled).HasColumnName("Disabled");
            builder.Property(u => u.LoginType).HasColumnName("LoginType");
            // ExternalId is optional but capped at 255 characters.
            builder.Property(u => u.ExternalId).HasColumnName("ExternalId").HasMaxLength(255);
            builder.Property(u => u.SecurityRoleId).HasColumnName("SecurityRoleId");
        }

        public virtual void Configure(EntityTypeBuilder<VersionData> builder)
        {
            builder.HasKey(v => v.Id).HasName("PK_Version");

            builder.ToTable("Version");

            builder.Property(v => v.Version).HasColumnName("Version").IsRequired();
            builder.Property(v => v.Timestamp).AddTimestampColumn("Timestamp", 255);
            builder.Property(v => v.User).HasColumnName("User").HasMaxLength(255);

            // The unique index means no two rows may share a Version value, so inserting a
            // duplicate fails when changes are saved.
            builder.HasIndex(v => v.Version).IsUnique().HasName("AK1_Version");
        }

        /// <summary>
        /// This repeats the Version mapping for a separate VersionSP table, with its own key and
        /// unique index names.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<VersionSPData> builder)
        {
            builder.HasKey(v => v.Id).HasName("PK_VersionSP");

            builder.ToTable("VersionSP");

            builder.Property(v => v.Version).HasColumnName("Version").IsRequired();
            builder.Property(v => v.Timestamp).AddTimestampColumn("Timestamp", 255);
            builder.Property(v => v.User).HasColumnName("User").HasMaxLength(255);

            builder.HasIndex(v => v.Version).IsUnique().HasName("AK1_VersionSP");
        }

        public virtual void Configure(EntityTypeBuilder<WhatIfReportData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_WhatIfReport");

            // Deleting a proposal also deletes its what-if reports. The foreign key property
            // ProposalDataId is stored in the ProposalId column.
            builder.HasOne(t => t.ProposalData)
                .WithMany(d => d.WhatIfReports)
                .HasForeignKey(fk => fk.ProposalDataId)
                .HasConstraintName("FK_WhatIfReport_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("WhatIfReport");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.Type).HasColumnName("Type").IsRequired();
            builder.Property(t => t.Version).HasColumnName("Version").IsRequired();
            builder.Property(t => t.ProposalDataId).HasColumnName("ProposalId");
            builder.Property(t => t.Data).HasColumnName("Data").IsRequired();
        }

        public virtual void Configure(EntityTypeBuilder<WorkflowPBSAssociatedUserOverrideData> builder)
        {
            // The composite key lets each user appear at most once per step override.
            builder.HasKey(w => new { w.StepOverrideId, w.UserId }).HasName("PK_WorkflowPBSAssociatedUserOverride");

            builder.ToTable("WorkflowPBSAssociatedUserOverride");

            builder.Property(w => w.StepOverrideId).HasColumnName("StepOverrideId");
            builder.Property(w => w.UserId).HasColumnName("UserId");
        }

        /// <summary>
        /// Only the key, table and columns are set here. SourceId and CurrentStepId are mapped as
        /// plain columns, with no relationship set up in this method.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<WorkflowStepPBSAssignmentData> builder)
        {
            builder.HasKey(w => w.Id).HasName("PK_WorkflowStepPBSAssignment");

            builder.ToTable("WorkflowStepPBSAssignment");

            builder.Property(w => w.Id).HasColumnName("Id");
            builder.Property(w => w.SourceId).HasColumnName("SourceId");
            builder.Property(w => w.CurrentStepId).HasColumnName("CurrentStepId");
        }
    }
}
