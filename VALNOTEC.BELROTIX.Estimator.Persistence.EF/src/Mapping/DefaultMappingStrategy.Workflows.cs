/*
 * Maps the workflow data classes to tables for Entity Framework Core. Each Configure overload
 * takes the builder for one data class and sets its key with a named primary key constraint, its
 * table name and column names, and the one-to-many links to its dependents, each with a named
 * foreign key constraint and a delete behavior. Because each overload is virtual, a subclass can
 * replace the mapping of one entity and keep the rest. Deleting a workflow cascades to its steps
 * and admins, and deleting a step cascades to its associated users, while a step's assignments and
 * overrides are declared with NoAction.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        public virtual void Configure(EntityTypeBuilder<WorkflowStepPBSOverrideData> builder)
        {
            // Naming the key constraint keeps its database name fixed instead of leaving it to the
            // name Entity Framework would generate by convention.
            builder.HasKey(w => w.Id).HasName("PK_WorkflowStepPBSOverride");

            // With Cascade, deleting a PBS override row also deletes the associated-user rows
            // whose StepOverrideId points to it.
            builder.HasMany(w => w.WorkflowPBSOverrideAssociatedUsers)
                .WithOne(a => a.StepOverride)
                .HasForeignKey(a => a.StepOverrideId)
                .HasConstraintName("FK_WorkflowPBSOverrideAssociatedUsers_StepOverride_StepOverrideId")
                .OnDelete(DeleteBehavior.Cascade);

            // table name
            builder.ToTable("WorkflowStepPBSOverride");

            // columns
            builder.Property(w => w.Id).HasColumnName("Id");
            // SourceId, StepId and DueDate keep column names identical to the property names;
            // StepId is the foreign key that the WorkflowStepData mapping wires to the step.
            builder.Property(w => w.SourceId).HasColumnName("SourceId");
            builder.Property(w => w.StepId).HasColumnName("StepId");
            builder.Property(w => w.DueDate).HasColumnName("DueDate");
        }

        public virtual void Configure(EntityTypeBuilder<WorkflowStepTaskAssignmentData> builder)
        {
            // No relationship is declared from this side; this entity's CurrentStepId only appears
            // here as a plain column.
            builder.HasKey(w => w.Id).HasName("PK_WorkflowStepTaskAssignment");

            // table name
            builder.ToTable("WorkflowStepTaskAssignment");

            // columns
            builder.Property(w => w.Id).HasColumnName("Id");
            builder.Property(w => w.SourceId).HasColumnName("SourceId");
            builder.Property(w => w.CurrentStepId).HasColumnName("CurrentStepId");
        }

        public virtual void Configure(EntityTypeBuilder<WorkflowStepTaskOverrideData> builder)
        {
            builder.HasKey(w => w.Id).HasName("PK_WorkflowStepTaskOverride");

            // Same cascade pattern as the PBS override, but with its own navigation and constraint
            // name, so task overrides and PBS overrides remove their user rows independently.
            builder.HasMany(w => w.WorkflowTaskOverrideAssociatedUsers)
                .WithOne(a => a.StepOverride)
                .HasForeignKey(a => a.StepOverrideId)
                .HasConstraintName("FK_WorkflowTaskOverrideAssociatedUsers_StepOverride_StepOverrideId")
                .OnDelete(DeleteBehavior.Cascade);

            // table name
            builder.ToTable("WorkflowStepTaskOverride");

            // columns
            builder.Property(w => w.Id).HasColumnName("Id");
            builder.Property(w => w.SourceId).HasColumnName("SourceId");
            builder.Property(w => w.StepId).HasColumnName("StepId");
            builder.Property(w => w.DueDate).HasColumnName("DueDate");
        }
        public virtual void Configure(EntityTypeBuilder<WorkflowTaskAssociatedUserOverrideData> builder)
        {
            // The composite key allows each user at most once per override: (StepOverrideId 5,
            // UserId 9) can exist only once, while (5, 10) is a separate row.
            builder.HasKey(w => new { w.StepOverrideId, w.UserId })
                .HasName("PK_WorkflowTaskAssociatedUserOverride");

            // table name
            builder.ToTable("WorkflowTaskAssociatedUserOverride");

            // columns
            builder.Property(w => w.StepOverrideId).HasColumnName("StepOverrideId");
            builder.Property(w => w.UserId).HasColumnName("UserId");
        }

        public virtual void Configure(EntityTypeBuilder<WorkflowAdminData> builder)
        {
            // One row per user per workflow, so adding the same admin to a workflow twice violates
            // the key.
            builder.HasKey(w => new { w.WorkflowId, w.UserId })
                .HasName("PK_WorkflowAdmin");

            // table name
            builder.ToTable("WorkflowAdmin");

            // columns
            builder.Property(w => w.WorkflowId).HasColumnName("WorkflowId");
            builder.Property(w => w.UserId).HasColumnName("UserId");
        }

        public virtual void Configure(EntityTypeBuilder<WorkflowData> builder)
        {
            builder.HasKey(w => w.Id).HasName("PK_Workflow");

            // Deleting a workflow deletes its steps, and through the step mapping's cascade below,
            // those steps' associated-user rows as well.
            builder.HasMany(w => w.Steps)
                .WithOne(s => s.Workflow)
                .HasForeignKey(s => s.WorkflowId)
                .HasConstraintName("FK_WorkflowStep_Workflow_WorkflowId")
                .OnDelete(DeleteBehavior.Cascade);

            // Admin rows depend on their workflow and are removed with it.
            builder.HasMany(w => w.WorkflowAdmins)
                .WithOne(a => a.Workflow)
                .HasForeignKey(a => a.WorkflowId)
                .HasConstraintName("FK_WorkflowAdmins_Workflow_WorkflowId")
                .OnDelete(DeleteBehavior.Cascade);

            // table name
            builder.ToTable("Workflow");

            // columns
            builder.Property(w => w.Id).HasColumnName("Id");
            builder.Property(w => w.ProposalId).HasColumnName("ProposalId");
            builder.Property(w => w.LinkType).HasColumnName("LinkType");
        }

        public virtual void Configure(EntityTypeBuilder<WorkflowStepAssociatedUserData> builder)
        {
            builder.HasKey(w => new { w.StepId, w.UserId })
                .HasName("PK_WorkflowStepAssociatedUser");

            // table name
            builder.ToTable("WorkflowStepAssociatedUser");

            // columns
            builder.Property(w => w.StepId).HasColumnName("StepId");
            builder.Property(w => w.UserId).HasColumnName("UserId");
        }

        public virtual void Configure(EntityTypeBuilder<WorkflowStepData> builder)
        {
            builder.HasKey(w => w.Id).HasName("PK_WorkflowStep");

            // NoAction means the database does not delete assignments whose current step is
            // removed. Any such rows have to be handled before the step is deleted.
            builder.HasMany(w => w.WorkflowPBSAssignments)
                .WithOne(a => a.CurrentStep)
                .HasForeignKey(a => a.CurrentStepId)
                .HasConstraintName("FK_WorkflowPBSAssignments_CurrentStep_CurrentStepId")
                .OnDelete(DeleteBehavior.NoAction);

            builder.HasMany(w => w.WorkflowTaskAssignments)
                .WithOne(a => a.CurrentStep)
                .HasForeignKey(a => a.CurrentStepId)
                .HasConstraintName("FK_WorkflowTaskAssignments_CurrentStep_CurrentStepId")
                .OnDelete(DeleteBehavior.NoAction);

            // Overrides likewise survive a step delete at the database level. Their own associated
            // users only cascade from the override, not from the step.
            builder.HasMany(w => w.WorkflowPBSOverrides)
                .WithOne(a => a.Step)
                .HasForeignKey(a => a.StepId)
                .HasConstraintName("FK_WorkflowPBSOverrides_Step_StepId")
                .OnDelete(DeleteBehavior.NoAction);

            builder.HasMany(w => w.WorkflowTaskOverrides)
                .WithOne(a => a.Step)
                .HasForeignKey(a => a.StepId)
                .HasConstraintName("FK_WorkflowTaskOverrides_Step_StepId")
                .OnDelete(DeleteBehavior.NoAction);

            // Unlike the assignment and override links above, associated users are owned by the
            // step and go with it.
            builder.HasMany(w => w.WorkflowStepAssociatedUsers)
                .WithOne(a => a.Step)
                .HasForeignKey(a => a.StepId)
                .HasConstraintName("FK_WorkflowStepAssociatedUsers_Step_StepId")
                .OnDelete(DeleteBehavior.Cascade);

            // table name
            builder.ToTable("WorkflowStep");

            // columns
            builder.Property(w => w.Id).HasColumnName("Id");
            builder.Property(w => w.WorkflowId).HasColumnName("WorkflowId");
            // Name and Description go through the AddNameColumn and AddDescriptionColumn helpers
            // with 255 instead of HasColumnName. Any length or nullability rules come from those
            // helpers.
            builder.Property(w => w.Name).AddNameColumn("Name", 255);
            builder.Property(w => w.Description).AddDescriptionColumn("Description", 255);
            builder.Property(w => w.Position).HasColumnName("Position");
            builder.Property(w => w.AutoLock).HasColumnName("AutoLock");
            builder.Property(w => w.DueDate).HasColumnName("DueDate");
            builder.Property(w => w.IsLastStep).HasColumnName("IsLastStep");
        }

    }
}
