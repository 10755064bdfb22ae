/*
 * Maps lock data onto relational tables with the EF Core fluent API. There is one EntityLock
 * table, plus six join tables that each pair a lock with one row of another entity. A lock belongs
 * to a proposal and optionally to a user, and reaches its lock-object rows through the collections
 * on the lock. Each Configure overload handles one entity type and is virtual, so a derived
 * strategy can replace a single mapping and keep the rest.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        /// <summary>
        /// Maps EntityLockData to the EntityLock table, with a single-column key and two parent
        /// relationships.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<EntityLockData> builder)
        {
            builder.HasKey(l => l.Id)
                .HasName("PK_EntityLock");

            // Deleting a proposal also deletes its locks in the database, so a lock never outlives
            // the proposal it points at.
            builder.HasOne(l => l.ProposalData).WithMany(p => p.EntityLocks)
                .HasForeignKey(fk => fk.ProposalId)
                .HasConstraintName("FK_EntityLock_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            // UserId is optional. When the user row is deleted, the lock stays and its UserId
            // becomes null. Tracked locks get the same null from EF, so the context and the table
            // agree.
            builder.HasOne(l => l.User).WithMany(u => u.EntityLocks)
                .HasForeignKey(fk => fk.UserId).IsRequired(false)
                .HasConstraintName("FK_EntityLock_User_LockId")
                .OnDelete(DeleteBehavior.SetNull);

            builder.ToTable("EntityLock");
            builder.Property(l => l.Id).HasColumnName("Id");
            builder.Property(l => l.ProposalId).HasColumnName("ProposalId");
            // LockedIn and UserName go through the AddColumn helper, with the property name as the
            // column name. The other columns use plain HasColumnName. The two helper calls differ
            // only in their last argument.
            builder.Property(l => l.LockedIn).AddColumn(nameof(EntityLockData.LockedIn), 255, true);
            builder.Property(l => l.RootId).HasColumnName("RootId");
            builder.Property(l => l.Type).HasColumnName("Type");
            builder.Property(l => l.UserId).HasColumnName("UserId");
            builder.Property(l => l.UserName).AddColumn(nameof(EntityLockData.UserName), 255, false);
        }

        /// <summary>
        /// Maps PBS lock objects. The five overloads after this one repeat the same shape for a
        /// different source table.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<PBSLockObjectData> builder)
        {
            // With the composite key (LockId, SourceId), one lock can cover many PBS rows and one
            // PBS row can sit in many locks. A given pair can be stored only once, so adding it
            // twice fails on the key.
            builder.HasKey(o => new { o.LockId, o.SourceId })
                .HasName("PK_PBSLockObject");

            // ClientCascade makes EF delete these rows only if they are tracked in the context
            // when the lock is deleted. The database constraint does not cascade, so rows left
            // untracked block the lock's deletion with a foreign-key error.
            builder.HasOne(o => o.LockData).WithMany(l => l.PBSLockObjects)
                .HasForeignKey(fk => fk.LockId)
                .HasConstraintName("FK_PBSLockObject_EntityLock_LockId")
                .OnDelete(DeleteBehavior.ClientCascade);

            // Deleting a PBS row removes its lock objects in the database. The lock loses that
            // entry but is itself kept.
            builder.HasOne(o => o.PBSData).WithMany(p => p.Locks)
                .HasForeignKey(fk => fk.SourceId)
                .HasConstraintName("FK_PBSLockObject_PBS_SourceId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("PBSLockObject");
            builder.Property(o => o.LockId).HasColumnName("LockId");
            builder.Property(o => o.SourceId).HasColumnName("SourceId");
        }

        /// <summary>
        /// Same layout as the PBS mapping, keyed by lock and resource alias; tracked rows go with
        /// the lock, and all rows go with the alias.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<ResourceAliasLockObjectData> builder)
        {
            builder.HasKey(o => new { o.LockId, o.SourceId })
                .HasName("PK_ResourceAliasLockObject");

            builder.HasOne(o => o.LockData).WithMany(l => l.ResourceAliasLockObjects)
                .HasForeignKey(fk => fk.LockId)
                .HasConstraintName("FK_ResourceAliasLockObject_EntityLock_LockId")
                .OnDelete(DeleteBehavior.ClientCascade);

            builder.HasOne(o => o.ResourceAliasData).WithMany(r => r.Locks)
                .HasForeignKey(fk => fk.SourceId)
                .HasConstraintName("FK_ResourceAliasLockObject_ResourceAlias_SourceId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("ResourceAliasLockObject");
            builder.Property(o => o.LockId).HasColumnName("LockId");
            builder.Property(o => o.SourceId).HasColumnName("SourceId");
        }

        /// <summary>
        /// Same layout, keyed by lock and resource estimate, with the same delete split between EF
        /// and the database.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<ResourceEstimateLockObjectData> builder)
        {
            builder.HasKey(o => new { o.LockId, o.SourceId })
                .HasName("PK_ResourceEstimateLockObject");

            builder.HasOne(o => o.LockData).WithMany(l => l.ResourceEstimateLockObjects)
                .HasForeignKey(fk => fk.LockId)
                .HasConstraintName("FK_ResourceEstimateLockObject_EntityLock_LockId")
                .OnDelete(DeleteBehavior.ClientCascade);

            builder.HasOne(o => o.ResourceEstimateData).WithMany(r => r.Locks)
                .HasForeignKey(fk => fk.SourceId)
                .HasConstraintName("FK_ResourceEstimateLockObject_ResourceEstimate_SourceId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("ResourceEstimateLockObject");
            builder.Property(o => o.LockId).HasColumnName("LockId");
            builder.Property(o => o.SourceId).HasColumnName("SourceId");
        }

        /// <summary>
        /// Same layout, keyed by lock and task; deleting a task drops its rows in the database.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TaskLockObjectData> builder)
        {
            builder.HasKey(o => new { o.LockId, o.SourceId })
                .HasName("PK_TaskLockObject");

            builder.HasOne(o => o.LockData).WithMany(l => l.TaskLockObjects)
                .HasForeignKey(fk => fk.LockId)
                .HasConstraintName("FK_TaskLockObject_EntityLock_LockId")
                .OnDelete(DeleteBehavior.ClientCascade);

            builder.HasOne(o => o.TaskData).WithMany(t => t.Locks)
                .HasForeignKey(fk => fk.SourceId)
                .HasConstraintName("FK_TaskLockObject_Task_SourceId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("TaskLockObject");
            builder.Property(o => o.LockId).HasColumnName("LockId");
            builder.Property(o => o.SourceId).HasColumnName("SourceId");
        }

        /// <summary>
        /// Same layout, keyed by lock and travel estimate.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelEstimateLockObjectData> builder)
        {
            builder.HasKey(o => new { o.LockId, o.SourceId })
                .HasName("PK_TravelEstimateLockObject");

            builder.HasOne(o => o.LockData).WithMany(l => l.TravelEstimateLockObjects)
                .HasForeignKey(fk => fk.LockId)
                .HasConstraintName("FK_TravelEstimateLockObject_EntityLock_LockId")
                .OnDelete(DeleteBehavior.ClientCascade);

            builder.HasOne(o => o.TravelEstimateData).WithMany(r => r.Locks)
                .HasForeignKey(fk => fk.SourceId)
                .HasConstraintName("FK_TravelEstimateLockObject_TravelEstimate_SourceId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("TravelEstimateLockObject");
            builder.Property(o => o.LockId).HasColumnName("LockId");
            builder.Property(o => o.SourceId).HasColumnName("SourceId");
        }

        /// <summary>
        /// Same layout, keyed by lock and travel row. The table and column names here must match
        /// the existing schema, because nothing in this mapping renames them later.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelLockObjectData> builder)
        {
            builder.HasKey(o => new { o.LockId, o.SourceId })
                .HasName("PK_TravelLockObject");

            builder.HasOne(o => o.LockData).WithMany(l => l.TravelLockObjects)
                .HasForeignKey(fk => fk.LockId)
                .HasConstraintName("FK_TravelLockObject_EntityLock_LockId")
                .OnDelete(DeleteBehavior.ClientCascade);

            builder.HasOne(o => o.TravelData).WithMany(r => r.Locks)
                .HasForeignKey(fk => fk.SourceId)
                .HasConstraintName("FK_TravelLockObject_Travel_SourceId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("TravelLockObject");
            builder.Property(o => o.LockId).HasColumnName("LockId");
            builder.Property(o => o.SourceId).HasColumnName("SourceId");
        }
    }
}
