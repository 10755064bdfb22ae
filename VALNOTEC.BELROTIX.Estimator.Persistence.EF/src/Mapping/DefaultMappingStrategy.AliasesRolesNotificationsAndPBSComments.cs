/*
 * Maps six data classes onto relational tables through the EF Core fluent builder: resource
 * aliases, security roles and their permissions, user notifications, and PBS activities and
 * comments. Each Configure overload receives the builder for one entity type. It sets that type's
 * table, a named primary key, its relationships with their delete behaviour and constraint names,
 * and then its column names and required flags. The overloads share no state and do not call each
 * other, so they can run in any order. Their delete behaviours together decide which rows go away
 * when a parent row is deleted.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Diagnostics;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        /// <summary>
        /// Aliases are owned by their proposal breakdown structure, so deleting the structure
        /// cascades to its aliases. The four lookup relations use Restrict, so deleting a resource,
        /// indirect pool, rate band or accounting calendar fails while any alias still references
        /// it. Each overload is virtual, so a derived strategy can replace the mapping of one
        /// entity and keep the rest.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<ResourceAliasData> builder)
        {
            builder.ToTable("ResourceAlias");
            builder.HasKey(a => a.Id).HasName("PK_ResourceAlias");

            //relations
            //ResourceAlias -> ProposalBreakdownStructure
            builder
                .HasOne(a => a.ProposalBreakdownStructure)
                .WithMany(p => p.ResourceAlias)
                .HasForeignKey(fk => fk.ProposalBreakdownStructureId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_ResourceAlias_ProposalBreakdownStructure_ResourceAliasId");

            //ResourceAlias -> Resource
            builder
                .HasOne(a => a.Resource)
                .WithMany(p => p.Aliases)
                .HasForeignKey(fk => fk.ResourceId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_ResourceAlias_Resource_ResourceId");

            //ResourceAlias -> IndirectPool
            builder
                .HasOne(a => a.IndirectPool)
                .WithMany(p => p.Aliases)
                .HasForeignKey(fk => fk.IndirectPoolId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_ResourceAlias_IndirectPool_IndirectPoolId");

            //ResourceAlias -> RateBand
            builder
                .HasOne(a => a.RateBand)
                .WithMany(p => p.Aliases)
                .HasForeignKey(fk => fk.RateBandId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_ResourceAlias_RateBand_RateBandId");

            //ResourceAlias -> AccountingCalendar
            builder
                .HasOne(a => a.AccountingCalendar)
                .WithMany(p => p.Aliases)
                .HasForeignKey(fk => fk.AccountingCalendarId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_ResourceAlias_AccCalendar_AccCalendarId");

            //ResourceAlias -> Locks
            builder
                .HasMany(t => t.Locks)
                .WithOne(w => w.ResourceAliasData)
                .HasForeignKey(w => w.SourceId)
                .HasConstraintName("FK_ResourceAlias_ResourceAliasLocks_SourceId");

            //columns
            builder.Property(a => a.Id).HasColumnName("Id");
            // No IsRequired call is made here, so whether this column accepts NULL follows the
            // property's CLR type by convention.
            builder.Property(a => a.ProposalBreakdownStructureId).HasColumnName("ProposalBreakdownStructureId");
            builder.Property(a => a.Name).AddNameColumn("Name", 255);
            // IsRequired makes the column NOT NULL, so every alias must name a resource. Together
            // with Restrict above, a resource with aliases cannot be deleted until those aliases
            // are removed or repointed.
            builder.Property(a => a.ResourceId).HasColumnName("ResourceId").IsRequired();
            builder.Property(a => a.IndirectPoolId).HasColumnName("IndirectPoolId");
            builder.Property(a => a.RateBandId).HasColumnName("RateBandId");
            builder.Property(a => a.AccountingCalendarId).HasColumnName("AccountingCalendarId");
            builder.Property(a => a.Timestamp).HasColumnName("Timestamp").IsRequired();
        }

        public virtual void Configure(EntityTypeBuilder<SecurityRoleData> builder)
        {
            builder.ToTable("SecurityRole");
            builder.HasKey(t => t.Id).HasName("PK_SecurityRole");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
        }

        public virtual void Configure(EntityTypeBuilder<SecurityRolePermissionData> builder)
        {
            builder.ToTable("SecurityRolePermission");
            // The composite key allows one row per role and feature pair. Saving a second row with
            // the same SecurityRoleId and Feature violates the key, so changing a role's access to
            // a feature means updating PermissionSet on the existing row.
            builder.HasKey(t => new { t.SecurityRoleId, t.Feature }).HasName("PK_SecurityRolePermission");

            // Cascade means deleting a role also deletes all of its permission rows, so no
            // permissions survive for a missing role.
            builder
                .HasOne(t => t.SecurityRole)
                .WithMany(d => d.Permissions)
                .HasForeignKey(fk => fk.SecurityRoleId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("PK_SecurityRolePermission_SecurityRole_SecurityRoleId");

            builder.Property(t => t.SecurityRoleId).HasColumnName("SecurityRoleId");

            builder.Property(t => t.Feature).HasColumnName("Feature");

            builder.Property(t => t.PermissionSet).HasColumnName("PermissionSet").IsRequired();
        }

        public virtual void Configure(EntityTypeBuilder<NotificationData> builder)
        {
            builder.ToTable("Notification");
            builder.HasKey(t => t.Id).HasName("PK_Notification");

            // The foreign key is FollowerId rather than a property named after the User
            // navigation. Deleting a user cascades to every notification addressed to them.
            builder
                .HasOne(t => t.User)
                .WithMany(d => d.Notifications)
                .HasForeignKey(fk => fk.FollowerId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_Notification_User_UserId");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ActivityType).HasColumnName("ActivityType").IsRequired();
            builder.Property(t => t.ActivityFeedId).HasColumnName("ActivityFeedId").IsRequired();
            builder.Property(t => t.ActivityEventId).HasColumnName("ActivityEventId").IsRequired();
            builder.Property(t => t.FollowerId).HasColumnName("FollowerId").IsRequired();
            builder.Property(t => t.IsRead).HasColumnName("IsRead").IsRequired();
        }

        public virtual void Configure(EntityTypeBuilder<ProposalBreakdownStructureActivityFeedData> builder)
        {
            builder.ToTable("PBSActivity");
            builder.HasKey(t => t.Id).HasName("PK_PBSActivity");

            // Deleting a structure cascades to its activity rows. Those rows cascade again to
            // their comments below, so a single delete of a structure clears its whole activity
            // and comment history.
            builder
                .HasOne(t => t.PBS)
                .WithMany(d => d.Activities)
                .HasForeignKey(fk => fk.PBSId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_PBSActivity_PBS_PBSId");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.PBSId).HasColumnName("PBSId").IsRequired();
        }

        public virtual void Configure(EntityTypeBuilder<ProposalBreakdownStructureCommentData> builder)
        {
            builder.ToTable("PBSComment");
            builder.HasKey(t => t.Id).HasName("PK_PBSComment");

            builder
                .HasOne(t => t.PBSActivity)
                .WithMany(d => d.Comments)
                .HasForeignKey(fk => fk.PBSActivityId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_PBSComment_PBSActivity_PBSActivityId");

            builder
                .HasOne(t => t.User)
                .WithMany(d => d.PBSComments)
                .HasForeignKey(fk => fk.CollaboratorId)
                .OnDelete(DeleteBehavior.SetNull)
                .HasConstraintName("FK_PBSComment_User_UserId");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.PBSActivityId).HasColumnName("PBSActivityId");
            // IsRequired(false) must stay for the SetNull rule above to work. A NOT NULL column
            // would make deleting a user who has comments fail.
            builder.Property(t => t.CollaboratorId).HasColumnName("CollaboratorId").IsRequired(false);
            // The name is stored in its own column. Unlike CollaboratorId, it is not cleared by
            // the SetNull rule when the user row is deleted.
            builder.Property(t => t.CollaboratorName).AddNameColumn("CollaboratorName", 255);
            builder.Property(t => t.Content).HasColumnName("Content");
            builder.Property(t => t.Timestamp).AddTimestampColumn("Timestamp", 255);
        }
    }
}
