
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    using System.Linq;
    using DataModel;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    /// <summary>
    /// Default mapping strategy for modifying model created by Entity Framework Code First.
    /// <para></para>
    /// MUST NOT modify mapping based on the declared class (or it's name), only on provider type and general conventions, that would be valid across different domains
    /// (eg, <see cref="Localizable"/> properties having <see cref="Localizable.LocalizationId"/> property linked to Localization table using "MultilingualStringId" foreign key name).
    ///<para></para>
    /// This mappings are applied on all entities BEFORE Mapping configuration provided by IEntityMapper.
    /// <para></para>
    /// TO ADD YOUR CUSTOM CONVENTIONS, CREATE DERIVED CLASS AND OVERRIDE DESIRED TYPE AND CALL BASE TYPE METHODS 
    /// <para></para>
    /// CUSTOM TYPE SHOULD HAVE SAME TIMESPAN COMPATIBILITY AS Domain Type on which it reuses base behavior
    /// EVEN IF CUSTOM TYPE IS ONLY FOR CUSTOM MAPPING (it is importand for if type is used for mapping to existing model over other contexts)
    /// </summary>
    public partial class DefaultMappingStrategy : IMappingStrategy
    {

        /// <summary>
        /// Applies default mapping rules to <see cref="SystemFollowerData"/> model.
        /// </summary>
        /// <param name="builder">Model entity type builder.</param>
        public virtual void Configure(EntityTypeBuilder<SystemFollowerData> builder)
        {
            //MUST use values of constants from DatabaseKeys class

            // Primary key
            builder.HasKey(t => new { t.SystemActivityId, t.FollowerId })
                .HasName("PK_SystemFollower");

            // Foreign keys
            builder.HasOne(t => t.SystemActivity)
                .WithMany(d => d.Followers)
                .HasForeignKey(fk => fk.SystemActivityId)
                .HasConstraintName("PK_SystemFollower_SystemActivity_SystemActivityId")
                .OnDelete(DeleteBehavior.Cascade);

            // Both relationships cascade, so a follower row is removed when either the activity or
            // the user is deleted. With the composite key, one user can follow a given activity
            // only once.
            builder.HasOne(t => t.User)
                .WithMany(d => d.Followers)
                .HasForeignKey(fk => fk.FollowerId)
                .HasConstraintName("PK_SystemFollower_User_FollowerId")
                .OnDelete(DeleteBehavior.Cascade);

            // Table
            builder.ToTable("SystemFollower");

            // Columns

            builder.Property(t => t.SystemActivityId).HasColumnName("SystemActivityId");

            // Part of the composite primary key, so this column is never null and never duplicated
            // for the same SystemActivityId.
            builder.Property(t => t.FollowerId).HasColumnName("FollowerId");
        }

        /// <summary>
        /// Applies default mapping rules to <see cref="SystemReplyData"/> model.
        /// </summary>
        /// <param name="builder">Model entity type builder.</param>
        public virtual void Configure(EntityTypeBuilder<SystemReplyData> builder)
        {
            //MUST use values of constants from DatabaseKeys class

            // Primary key
            builder.HasKey(t => t.Id)
                .HasName("PK_SystemReply");

            // Foreign keys
            builder.HasOne(t => t.Comment)
                .WithMany(d => d.Replies)
                .HasForeignKey(fk => fk.CommentId)
                .HasConstraintName("FK_SystemReply_SystemComment_SystemReplyId")
                .OnDelete(DeleteBehavior.Cascade);

            // SetNull keeps the reply when its author is deleted, whereas deleting the parent
            // comment cascades and removes the reply.
            builder.HasOne(t => t.User)
                .WithMany(d => d.Replies)
                .HasForeignKey(fk => fk.CollaboratorId)
                .HasConstraintName("FK_SystemReply_User_UserId")
                .OnDelete(DeleteBehavior.SetNull);

            // Table
            builder.ToTable("SystemReply");

            // Columns
            builder.Property(t => t.Id).HasColumnName("Id")
            .ValueGeneratedNever();

            // The column name differs from the constraint suffix SystemReplyId; the foreign key is
            // still CommentId.
            builder.Property(t => t.CommentId).HasColumnName("CommentId");

            // Nullable so the SetNull rule above can clear it when the user row is deleted; making
            // it required would conflict with that delete rule.
            builder.Property(t => t.CollaboratorId).HasColumnName("CollaboratorId").IsRequired(false);

            // The name is stored next to the optional user link, so a reply keeps showing who
            // wrote it after CollaboratorId has been set to null.
            builder.Property(t => t.CollaboratorName).AddNameColumn("CollaboratorName", 255);

            // No length is set, so the column size follows the provider default for the property
            // type.
            builder.Property(t => t.Content).HasColumnName("Content");

            // The length 255 is passed to AddTimestampColumn, and the same value is used for every
            // timestamp column in this class.
            builder.Property(t => t.Timestamp).AddTimestampColumn("Timestamp", 255);
        }

        /// <summary>
        /// Applies default mapping rules to <see cref="TaskActivityFeedData"/> model.
        /// </summary>
        /// <param name="builder">Model entity type builder.</param>
        public virtual void Configure(EntityTypeBuilder<TaskActivityFeedData> builder)
        {
            //MUST use values of constants from DatabaseKeys class

            // Primary key
            builder.HasKey(t => t.Id)
                .HasName("PK_TaskActivity");

            // Foreign keys
            builder.HasOne(t => t.Task)
                .WithMany(d => d.Activities)
                .HasForeignKey(fk => fk.TaskId)
                .HasConstraintName("FK_TaskActivity_Task_TaskId")
                .OnDelete(DeleteBehavior.Cascade);

            // Table
            builder.ToTable("TaskActivity");

            // Columns
            builder.Property(t => t.Id).HasColumnName("Id");

            // Required because the relationship to Task cascades; a TaskActivity row cannot exist
            // without its task.
            builder.Property(t => t.TaskId).HasColumnName("TaskId").IsRequired();
        }

        /// <summary>
        /// Applies default mapping rules to <see cref="TaskCommentData"/> model.
        /// </summary>
        /// <param name="builder">Model entity type builder.</param>
        public virtual void Configure(EntityTypeBuilder<TaskCommentData> builder)
        {
            //MUST use values of constants from DatabaseKeys class

            // Primary key
            builder.HasKey(t => t.Id)
                .HasName("PK_TaskComment");

            // Foreign keys
            builder.HasOne(t => t.TaskActivity)
                .WithMany(d => d.Comments)
                .HasForeignKey(fk => fk.TaskActivityId)
                .HasConstraintName("FK_TaskComment_TaskActivity_TaskActivityId")
                .OnDelete(DeleteBehavior.Cascade);

            // As with system replies, deleting the user only clears CollaboratorId, while deleting
            // the task activity removes the comment.
            builder.HasOne(t => t.User)
                .WithMany(d => d.TaskComments)
                .HasForeignKey(fk => fk.CollaboratorId)
                .HasConstraintName("FK_TaskComment_User_UserId")
                .OnDelete(DeleteBehavior.SetNull);

            // Table
            builder.ToTable("TaskComment");

            // Columns
            builder.Property(t => t.Id).HasColumnName("Id");

            // Deleting a TaskActivity cascades to its comments, events and followers alike.
            builder.Property(t => t.TaskActivityId).HasColumnName("TaskActivityId");

            // Must remain optional to match the SetNull delete rule on the user relationship.
            builder.Property(t => t.CollaboratorId).HasColumnName("CollaboratorId").IsRequired(false);

            // The stored name keeps the author visible once the user link has been cleared.
            builder.Property(t => t.CollaboratorName).AddNameColumn("CollaboratorName", 255);

            builder.Property(t => t.Content).HasColumnName("Content");

            builder.Property(t => t.Timestamp).AddTimestampColumn("Timestamp", 255);
        }

        /// <summary>
        /// Applies default mapping rules to <see cref="TaskEventInfoData"/> model.
        /// </summary>
        /// <param name="builder">Model entity type builder.</param>
        public virtual void Configure(EntityTypeBuilder<TaskEventInfoData> builder)
        {
            //MUST use values of constants from DatabaseKeys class

            // Primary key
            builder.HasKey(t => t.Id)
                .HasName("PK_TaskEventInfo");

            // Foreign keys
            builder.HasOne(t => t.TaskActivity)
                .WithMany(d => d.Events)
                .HasForeignKey(fk => fk.TaskActivityId)
                .HasConstraintName("FK_TaskEventInfo_TaskActivity_TaskActivityId")
                .OnDelete(DeleteBehavior.Cascade);

            // Event entries outlive their user: UserId is set to null and UserName is kept.
            builder.HasOne(t => t.User)
                .WithMany(d => d.TaskEvents)
                .HasForeignKey(fk => fk.UserId)
                .HasConstraintName("FK_TaskEventInfo_User_UserId")
                .OnDelete(DeleteBehavior.SetNull);

            // Table
            builder.ToTable("TaskEventInfo");

            // Columns
            builder.Property(t => t.Id).HasColumnName("Id")
            .ValueGeneratedNever();

            // No IsRequired call here; the column's nullability comes from the property type and
            // the cascading relationship above.
            builder.Property(t => t.TaskActivityId).HasColumnName("TaskActivityId");

            // Optional so the SetNull rule on the user relationship can apply.
            builder.Property(t => t.UserId).HasColumnName("UserId").IsRequired(false);

            // Same 255 length as the other name columns mapped in this class.
            builder.Property(t => t.UserName).AddNameColumn("UserName", 255);

            // DataType, Version and Data are all required; an event row cannot be saved with any
            // of them null.
            builder.Property(t => t.DataType).HasColumnName("DataType").IsRequired();

            // Stored next to DataType, so the payload in Data is read together with both values.
            builder.Property(t => t.Version).HasColumnName("Version").IsRequired();

            // Keep Data required; the row carries no payload other than this column.
            builder.Property(t => t.Data).HasColumnName("Data").IsRequired();

            // Mapped through the same helper as the reply and comment timestamps.
            builder.Property(t => t.Timestamp).AddTimestampColumn("Timestamp", 255);
        }

        /// <summary>
        /// Applies default mapping rules to <see cref="TaskFollowerData"/> model.
        /// </summary>
        /// <param name="builder">Model entity type builder.</param>
        public virtual void Configure(EntityTypeBuilder<TaskFollowerData> builder)
        {
            //MUST use values of constants from DatabaseKeys class

            // Primary key
            builder.HasKey(t => new { t.TaskActivityId, t.FollowerId })
                .HasName("PK_TaskFollower");

            // Foreign keys
            builder.HasOne(t => t.TaskActivity)
                .WithMany(d => d.Followers)
                .HasForeignKey(fk => fk.TaskActivityId)
                .HasConstraintName("PK_TaskFollower_TaskActivity_TaskActivityId")
                .OnDelete(DeleteBehavior.Cascade);

            // Cascades like the system follower mapping, so removing a user also removes their
            // task follow entries.
            builder.HasOne(t => t.User)
                .WithMany(d => d.TaskFollowers)
                .HasForeignKey(fk => fk.FollowerId)
                .HasConstraintName("PK_TaskFollower_User_FollowerId")
                .OnDelete(DeleteBehavior.Cascade);

            // Table
            builder.ToTable("TaskFollower");

            // Columns

            builder.Property(t => t.TaskActivityId).HasColumnName("TaskActivityId");

            // Part of the composite key (TaskActivityId, FollowerId), so each user follows a task
            // activity at most once.
            builder.Property(t => t.FollowerId).HasColumnName("FollowerId");
        }
    }
}
