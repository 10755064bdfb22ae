/*
 * Maps three travel entities to their relational tables with Entity Framework Core's fluent API:
 * per-task travel estimates, travel expenses, and the custom-field values stored against each
 * expense. Each Configure overload receives the builder for one entity type and sets its key, its
 * relationships with named constraints and delete rules, its table and its column names. The
 * expense's composite key (TravelExpenseId, TravelId) is the principal key that the custom-field
 * rows point back to. Because every overload is virtual, a derived strategy can replace the
 * mapping of one entity and keep the others.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        #region Separation between Travel Estimate and Travel

        /// <summary>
        /// Gives a travel estimate a single-column key and ties it to a task, a travel and a curve.
        /// Its sizing and spread values map to columns with the same names.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelEstimateData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_TravelEstimate");

            // Cascade here means that deleting a task also deletes its travel estimates.
            builder.HasOne(t => t.Task)
                .WithMany(m => m.TravelEstimates)
                .HasForeignKey(fk => fk.TaskId)
                .HasConstraintName("FK_TravelEstimate_Task_TaskId")
                .OnDelete(DeleteBehavior.Cascade);

            // Restrict means a travel, or a curve below, cannot be deleted while any estimate
            // still refers to it; those estimates must be removed or repointed first.
            builder.HasOne(t => t.Travel)
                .WithMany(m => m.TravelEstimates)
                .HasForeignKey(fk => fk.TravelId)
                .HasConstraintName("FK_TravelEstimate_Travel_TravelId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(t => t.Curve)
                .WithMany(c => c.TravelEstimates)
                .HasForeignKey(fk => fk.CurveId)
                .HasConstraintName("FK_TravelEstimate_Curve_CurveId")
                .OnDelete(DeleteBehavior.Restrict);

            // No OnDelete is set, so the delete rule for lock rows keyed by SourceId is left to
            // Entity Framework's default for this relationship.
            builder.HasMany(t => t.Locks)
                .WithOne(w => w.TravelEstimateData)
                .HasForeignKey(w => w.SourceId)
                .HasConstraintName("FK_TravelEstimate_TravelEstimateLocks_SourceId");

            // These column names match the property names, so the explicit mapping only pins them
            // to their current values.
            builder.ToTable("TravelEstimate");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.TravelId).HasColumnName("TravelId");
            builder.Property(t => t.TaskId).HasColumnName("TaskId");
            builder.Property(t => t.Days).HasColumnName("Days");
            builder.Property(t => t.People).HasColumnName("People");
            builder.Property(t => t.Fee).HasColumnName("Fee");
            builder.Property(t => t.CurveId).HasColumnName("CurveId");
            builder.Property(t => t.SpreadMethod).HasColumnName("SpreadMethod");
            builder.Property(t => t.SpreadAmount).HasColumnName("SpreadAmount");
            builder.Property(t => t.DurationOffset).HasColumnName("DurationOffset");
            builder.Property(t => t.DurationLength).HasColumnName("DurationLength");
            builder.Property(t => t.DurationConstraint).HasColumnName("DurationConstraint");
        }
        #endregion

        #region Resource directly added via TRAVEL ASSISTANT
        /// <summary>
        /// Stores one chosen custom-field value for one expense of one travel.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelExpenseLocalResourceCustomFieldInfoData> builder)
        {
            // The definition is part of the key, but the value is not. An expense can therefore
            // hold at most one value per custom-field definition: a second row for definition 5 on
            // expense (3, 7) would collide on key (5, 3, 7).
            builder.HasKey(t => new { t.LocalResourceCustomFieldId, t.TravelExpenseId, t.TravelId }).HasName("PK_TravelExpenseLocalResourceFieldInfo");

            // The foreign key matches the expense's whole composite key, so a row always belongs
            // to one expense within one travel; deleting that expense deletes its custom-field
            // rows.
            builder.HasOne(t => t.TravelExpense)
                .WithMany(p => p.LocalResourceCustomFields)
                .HasForeignKey(fk => new { fk.TravelExpenseId, fk.TravelId })
                .HasPrincipalKey(t => new { t.TravelExpenseId, t.TravelId })
                .HasConstraintName("FK_TravelExpenseLocalRF_TravelExpense_TravelExpenseId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.HasOne(t => t.Travel)
                .WithMany(t => t.ExpenseLocalResourceCustomFields)
                .HasForeignKey(fk => fk.TravelId)
                .HasConstraintName("FK_TravelExpenseLocalRF_Travel_TravelId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(i => i.LocalResourceCustomField)
                .WithMany(t => t.TravelExpenseInfos)
                .HasForeignKey(fk => fk.LocalResourceCustomFieldId)
                .HasConstraintName("FK_TravelExpenseLocalRF_LocalResourceCustomField_DefinitionId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(i => i.LocalResourceCustomFieldValue)
                .WithMany(t => t.TravelExpenseInfos)
                .HasForeignKey(fk => fk.LocalResourceCustomFieldValueId)
                .HasConstraintName("FK_TravelExpenseLocalRF_LocalResourceCustomFieldValue_ValueId")
                .OnDelete(DeleteBehavior.Restrict);

            // Supports looking up all custom-field rows of one expense by its composite key.
            builder.HasIndex(index => new { index.TravelExpenseId, index.TravelId })
                .HasName("IX_TravelExpenseLocalResFieldInfo_TravelExpenseId_TravelId");
            builder.ToTable("TravelExpenseLocalResourceFieldInfo");
            builder.Property(t => t.TravelExpenseId).HasColumnName("TravelExpenseId");
            builder.Property(t => t.TravelId).HasColumnName("TravelId");
            // The properties map to the columns DefinitionId and ValueId, so raw SQL and
            // migrations must use those names. Both are required, so a row cannot exist without a
            // definition and a value.
            builder.Property(t => t.LocalResourceCustomFieldId).HasColumnName("DefinitionId").IsRequired();
            builder.Property(t => t.LocalResourceCustomFieldValueId).HasColumnName("ValueId").IsRequired();
        }
        #endregion

        #region TravelExpenses
        public virtual void Configure(EntityTypeBuilder<TravelExpenseData> builder)
        {
            // TravelExpenseId is both half of the key and the foreign key to the expense
            // definition, so each definition appears at most once per travel. For example,
            // definition 3 on travel 7 has key (3, 7), and adding it again to travel 7 would
            // collide.
            builder.HasKey(t => new { t.TravelExpenseId, t.TravelId }).HasName("PK_TravelExpense");

            builder.HasOne(t => t.Travel)
                .WithMany(p => p.Expenses)
                .HasForeignKey(fk => fk.TravelId)
                .HasConstraintName("FK_TravelExpense_Travel_TravelId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.HasOne(t => t.ExpenseDefinition)
               .WithMany(p => p.TravelExpenses)
               .HasForeignKey(fk => fk.TravelExpenseId)
               .HasConstraintName("FK_TravelExpense_TravelExpenseDefinition_TravelExpenseId")
               .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(t => t.Resource)
               .WithMany(p => p.TripExpenses)
               .HasForeignKey(fk => fk.ResourceId)
               .HasConstraintName("FK_TravelExpense_Resource_ResourceId")
               .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(t => t.IndirectPool)
               .WithMany(p => p.TripExpenses)
               .HasForeignKey(fk => fk.IndirectPoolId)
               .HasConstraintName("FK_TravelExpense_IndirectPool_IndirectPoolId")
               .OnDelete(DeleteBehavior.Restrict);

             builder.HasOne(t => t.RateBand)
               .WithMany(p => p.TripExpenses)
               .HasForeignKey(fk => fk.RateBandId)
               .HasConstraintName("FK_TravelExpense_RateBand_RateBandId")
               .OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("TravelExpense");
            builder.Property(t => t.TravelExpenseId).HasColumnName("TravelExpenseId");
            builder.Property(t => t.TravelId).HasColumnName("TravelId");
            // These three links are optional, so an expense may have no resource, no indirect pool
            // and no rate band. When one is set, its Restrict rule still blocks deleting the
            // referenced row.
            builder.Property(t => t.ResourceId).HasColumnName("ResourceId").IsRequired(false);
            builder.Property(t => t.IndirectPoolId).HasColumnName("IndirectPoolId").IsRequired(false);
            builder.Property(t => t.RateBandId).HasColumnName("RateBandId").IsRequired(false);
        }
        #endregion

    }
}
