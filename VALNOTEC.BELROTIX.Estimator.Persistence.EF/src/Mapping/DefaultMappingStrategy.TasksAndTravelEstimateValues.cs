/*
 * Maps task custom field values, tasks, travel discrete values and travel estimate expenses to
 * relational tables through the Entity Framework Core fluent API. Each Configure overload gets the
 * builder for one entity type. It sets that entity's primary key under a named constraint, its
 * table and its column names. It also sets its relationships, with named foreign key constraints
 * and explicit or default delete behaviour. The overloads keep no state of their own, and because
 * they are virtual a derived strategy can replace the mapping of a single entity.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        /// <summary>
        /// The composite key of task and definition allows at most one value row per task for each
        /// custom field definition.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TaskCustomFieldValueData> builder)
        {
            // properties
            builder.HasKey(t => new { TaskId = (t.TaskId), TaskCustomFieldDefinitionId = (t.TaskCustomFieldDefinitionId) }).HasName("PK_TaskCustomFieldValue");


            // table & column mappings
            builder.ToTable("TaskCustomFieldValue");
            // Cascade means deleting a task also deletes all of its custom field value rows.
            builder.HasOne<TaskData>(f => f.Task)
                .WithMany(t => t.TaskCustomFieldValues)
                .HasForeignKey(fk => fk.TaskId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TaskCustomFieldValue_Task_TaskId");

            // Restrict blocks deleting a field definition while any value row still points at it,
            // so the values must be removed first.
            builder.HasOne<TaskCustomFieldDefinitionData>(f => f.TaskCustomFieldDefinition)
                .WithMany(d => d.FieldValues)
                .HasForeignKey(fk => fk.TaskCustomFieldDefinitionId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_TaskCustomFldVal_TaskCustomFldDef_TaskCustomFldDefId");

            // This link is optional (see the IsRequired(false) below), so a value row may have no
            // list value. When it has one, Restrict blocks deleting that list value while the row
            // refers to it.
            builder.HasOne<TaskCustomFieldDefinitionListValueData>(f => f.TaskCustomFieldDefinitionListValue)
                .WithMany(d => d.FieldValues)
                .HasForeignKey(fk => fk.TaskCustomFieldDefinitionListValueId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_TaskCustomFldVal_TaskCustomFldDefLVal_TaskCustomFldDefLValId");

            builder.Property(t => t.TaskId).HasColumnName("TaskId");
            builder.Property(t => t.TaskCustomFieldDefinitionId).HasColumnName("TaskCustomFieldDefinitionId");
            builder.Property(t => t.TaskCustomFieldDefinitionListValueId).HasColumnName("TaskCustomFieldDefinitionListValueId").IsRequired(false);
            builder.Property(t => t.Date).HasColumnName("Date").IsRequired(false);
        }
        /// <summary>
        /// Maps a task to the Task table, keyed by its own Id, with its owning breakdown structure
        /// and its workflow and lock dependents.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TaskData> builder)
        {
            // properties
            builder.HasKey(t => t.Id).HasName("PK_Task");


            // table & column mappings
            builder.ToTable("Task");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalBreakdownStructureId).HasColumnName("ProposalBreakdownStructureId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
            builder.Property(t => t.Quantity).HasColumnName("Quantity");
            builder.Property(t => t.Fee).HasColumnName("Fee");
            builder.Property(t => t.DurationOffset).HasColumnName("DurationOffset");
            builder.Property(t => t.DurationLength).HasColumnName("DurationLength");
            builder.Property(t => t.DurationConstraint).HasColumnName("DurationConstraint");
            // Deleting a breakdown structure cascades to its tasks, and from each task on to its
            // custom field values through the mapping above.
            builder.HasOne<ProposalBreakdownStructureData>(t => t.ProposalBreakdownStructure)
                .WithMany(d => d.Tasks)
                .HasForeignKey(fk => fk.ProposalBreakdownStructureId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_Task_ProposalBreakdownStructure_ProposalBreakdownStructureId");

            // One-to-one link where the workflow step assignment row holds the foreign key
            // SourceId pointing back at the task. No OnDelete is given, so the EF Core default for
            // the key's nullability applies.
            builder.HasOne(t => t.WorkflowTaskAssignment)
                .WithOne(w => w.Source)
                .HasForeignKey<WorkflowStepTaskAssignmentData>(w => w.SourceId)
                .HasConstraintName("FK_WorkflowTaskAssignment_Source_SourceId");

            // One-to-many link: many override rows can reference the same task through their
            // SourceId, again with the default delete behaviour.
            builder.HasMany(t => t.WorkflowTaskOverrides)
                .WithOne(w => w.Source)
                .HasForeignKey(w => w.SourceId)
                .HasConstraintName("FK_WorkflowTaskOverrides_Source_SourceId");

            // Lock rows also point at their task through a SourceId column, which is named
            // independently of the workflow entities' SourceId.
            builder.HasMany(t => t.Locks)
                .WithOne(w => w.TaskData)
                .HasForeignKey(w => w.SourceId)
                .HasConstraintName("FK_Task_TaskLocks_SourceId");
        }
        /// <summary>
        /// The key of estimate and Period allows one discrete value per period for each travel
        /// estimate.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelDiscreteValueData> builder)
        {
            // properties
            builder.HasKey(t => new { TravelEstimateId = (t.TravelEstimateId), Period = (t.Period) }).HasName("PK_TravelEstimateDiscreteValue");

            // Removing a travel estimate cascades to all of its per-period values.
            builder.HasOne<TravelEstimateData>(d => d.TravelEstimate)
                .WithMany(e => e.DiscreteValues)
                .HasForeignKey(fk => fk.TravelEstimateId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TravelEstimateDiscreteValue_TravelEstimate_TravelEstimateId");

            // table & column mappings
            builder.ToTable("TravelEstimateDiscreteValue");
            builder.Property(t => t.TravelEstimateId).HasColumnName("TravelEstimateId");
            builder.Property(t => t.Period).HasColumnName("Period").IsRequired(true);
            builder.Property(t => t.Value).HasColumnName("Value").IsRequired(true);
        }
        /// <summary>
        /// The composite key allows each travel expense definition to appear at most once per
        /// travel estimate.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelEstimateExpenseData> builder)
        {
            // properties
            builder.HasKey(t => new { TravelEstimateId = (t.TravelEstimateId), TravelExpenseId = (t.TravelExpenseId) }).HasName("PK_TravelEstimateExpense");


            // table & column mappings
            builder.ToTable("TravelEstimateExpense");
            builder.HasOne<TravelEstimateData>(t => t.TravelEstimate)
                .WithMany(e => e.Expenses)
                .HasForeignKey(fk => fk.TravelEstimateId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TravelEstimateExpense_TravelEstimate_TravelEstimateId");

            // The expense definition is linked through TravelExpenseId, not a property named after
            // the definition. Restrict blocks deleting a definition that any estimate still uses.
            builder.HasOne<TravelExpenseDefinitionData>(t => t.TravelExpenseDefinition)
                .WithMany(d => d.TravelEstimateExpenses)
                .HasForeignKey(fk => fk.TravelExpenseId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_TravelEstimateExpense_TravelExpenseDefinition_TravelExpenseId");

            builder.Property(t => t.TravelEstimateId).HasColumnName("TravelEstimateId");
            builder.Property(t => t.TravelExpenseId).HasColumnName("TravelExpenseId");
            builder.Property(t => t.Quantity).HasColumnName("Quantity");
            builder.Property(t => t.Rate).HasColumnName("Rate");
            // The three rate and quantity pairs and Fee are mapped by name only, with no required
            // flag or length set here.
            builder.Property(t => t.Rate2).HasColumnName("Rate2");
            builder.Property(t => t.Quantity2).HasColumnName("Quantity2");
            builder.Property(t => t.Rate3).HasColumnName("Rate3");
            builder.Property(t => t.Quantity3).HasColumnName("Quantity3");
            builder.Property(t => t.Fee).HasColumnName("Fee");
        }
    }
}
