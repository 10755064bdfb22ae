/*
 * Maps a set of Entity Framework Core entity types to named tables, columns, primary keys and
 * foreign-key constraints. The types covered are resource estimates with their per-period values,
 * persisted grants, import reports, activation and registration records, and proposal-local
 * resource custom fields with their values. Each Configure overload receives the builder for one
 * type, declares the key, then the relationships from the dependent side with explicit constraint
 * names, then the table and column names. Deletes cascade down from owners such as tasks, users
 * and proposals, while shared references like aliases and curves are restricted. The overloads are
 * virtual, so a subclass can replace the mapping for a single type.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        #region DiscreteValueData specific

        public virtual void Configure(EntityTypeBuilder<DiscreteValueData> builder)
        {
            // The composite key allows one row per estimate per period, so saving a second value
            // for the same estimate and period violates the primary key.
            builder.HasKey(t => new
                {
                    t.ResourceEstimateDataId,
                    t.Period
                })
                .HasName("PK_ResourceEstimateDiscreteValue");

            // Deleting a resource estimate deletes all of its discrete values with it.
            builder.HasOne(d => d.ResourceEstimateData)
                .WithMany(e => e.DiscreteValues)
                .HasForeignKey(fk => fk.ResourceEstimateDataId)
                .HasConstraintName("FK_ResEstimateDiscreteValue_ResourceEstimate_ResourceEstimateId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("ResourceEstimateDiscreteValue");

            // The entity property is named ResourceEstimateDataId, but the column keeps the
            // shorter ResourceEstimateId name used in the constraint above.
            builder.Property(t => t.ResourceEstimateDataId).HasColumnName("ResourceEstimateId");
            builder.Property(t => t.Period).HasColumnName("Period");
            // IsRequired makes Value a non-nullable column, so every period row must carry a
            // value.
            builder.Property(t => t.Value).IsRequired().HasColumnName("Value");
        }

        #endregion

        #region ResourceEstimateData specific

        public virtual void Configure(EntityTypeBuilder<ResourceEstimateData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_ResourceEstimate");

            // Deleting a task cascades to its estimates, and through the discrete-value mapping
            // above, on to their per-period values.
            builder.HasOne(t => t.Task)
                .WithMany(p => p.ResourceEstimates)
                .HasForeignKey(fk => fk.TaskId)
                .HasConstraintName("FK_ResourceEstimate_Task_TaskId")
                .OnDelete(DeleteBehavior.Cascade);

            // Restrict means a resource alias still referenced by any estimate cannot be deleted
            // until those estimates are removed or pointed elsewhere.
            builder.HasOne(t => t.ResourceAlias)
                .WithMany(p => p.ResourceEstimates)
                .HasForeignKey(fk => fk.ResourceAliasId)
                .HasConstraintName("FK_ResourceEstimate_ResourceAlias_ResourceAliasId")
                .OnDelete(DeleteBehavior.Restrict);

            // The same restriction applies to curves: a curve in use by an estimate blocks its own
            // deletion.
            builder.HasOne(t => t.Curve)
                .WithMany(c => c.ResourceEstimates)
                .HasForeignKey(fk => fk.CurveId)
                .HasConstraintName("FK_ResourceEstimate_Curve_CurveId")
                .OnDelete(DeleteBehavior.Restrict);

            // No OnDelete is given here, so the delete behaviour follows the Entity Framework Core
            // convention, which depends on whether SourceId is nullable. The foreign key is
            // SourceId on the lock, not a property named after the estimate.
            builder.HasMany(t => t.Locks)
                .WithOne(w => w.ResourceEstimateData)
                .HasForeignKey(w => w.SourceId)
                .HasConstraintName("FK_ResourceEstimate_ResourceEstimateLocks_SourceId");

            builder.ToTable("ResourceEstimate");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.TaskId).HasColumnName("TaskId");
            builder.Property(t => t.ResourceAliasId).HasColumnName("ResourceAliasId");
            builder.Property(t => t.EquivalentHeads).HasColumnName("EquivalentHeads");
            builder.Property(t => t.Fee).HasColumnName("Fee");
            builder.Property(t => t.CurveId).HasColumnName("CurveId");
            builder.Property(t => t.SpreadMethod).HasColumnName("SpreadMethod");
            builder.Property(t => t.SpreadAmount).HasColumnName("SpreadAmount");
            builder.Property(t => t.DurationOffset).HasColumnName("DurationOffset");
            builder.Property(t => t.DurationLength).HasColumnName("DurationLength");
            builder.Property(t => t.DurationConstraint).HasColumnName("DurationConstraint");
        }

        #endregion

        #region PersistedGrantData specific

        public virtual void Configure(EntityTypeBuilder<PersistedGrantData> builder)
        {
            // Grants are identified by their Key value rather than by an Id column.
            builder.HasKey(t => t.Key)
                .HasName("PK_PersistedGrant");

            // Deleting a user deletes all of that user's persisted grants.
            builder.HasOne<UserData>(t => t.User)
                .WithMany(p => p.Grants)
                .HasForeignKey(fk => fk.UserId)
                .HasConstraintName("FK_PersistedGrant_User_UserId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("PersistedGrant");
            builder.Property(t => t.Key).HasColumnName("Key");
            // Only Type gets an explicit 255-character limit; Key and Data use the provider's
            // default column type.
            builder.Property(t => t.Type).HasColumnName("Type").HasMaxLength(255);
            builder.Property(t => t.UserId).HasColumnName("UserId");
            builder.Property(t => t.Data).HasColumnName("Data");
        }

        #endregion

        #region ImportReportData specific

        public virtual void Configure(EntityTypeBuilder<ImportReportData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_ImportReport");

            // Deleting a proposal deletes its import reports.
            builder.HasOne(d => d.ProposalData)
                .WithMany(e => e.ImportReports)
                .HasForeignKey(fk => fk.ProposalDataId)
                .HasConstraintName("FK_ImportReport_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("ImportReport");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalDataId).HasColumnName("ProposalId");
            // Data is required, so a report row cannot be stored without content.
            builder.Property(t => t.Data).IsRequired().HasColumnName("Data");
        }

        #endregion

        #region ActivationData specific

        public virtual void Configure(EntityTypeBuilder<ActivationData> builder)
        {
            // Activation and Registration are mapped identically: an Id key and a Content column,
            // with no relationships to other tables.
            builder.HasKey(u => u.Id)
                .HasName("PK_Activation");

            builder.ToTable("Activation");
            builder.Property(u => u.Id).HasColumnName("Id");
            builder.Property(u => u.Content).HasColumnName("Content");
        }

        #endregion

        #region RegistrationData specific

        public virtual void Configure(EntityTypeBuilder<RegistrationData> builder)
        {
            builder.HasKey(u => u.Id)
                .HasName("PK_Registration");

            builder.ToTable("Registration");
            builder.Property(u => u.Id).HasColumnName("Id");
            builder.Property(u => u.Content).HasColumnName("Content");
        }

        #endregion

        #region Local Resource Custom Fields

        /// <summary>
        /// Mappings for LocalResourceCustomFieldData
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<LocalResourceCustomFieldData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_LocalResourceCustomField");

            // Deleting a proposal cascades to its local resource custom fields.
            builder.HasOne<ProposalData>(f => f.ProposalData)
                .WithMany(p => p.LocalResourceCustomFields)
                .HasForeignKey(fk => fk.ProposalDataId)
                .HasConstraintName("FK_LocalResourceCustomField_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("LocalResourceCustomField");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalDataId).HasColumnName("ProposalId");
            // Name goes through the shared AddNameColumn helper with a column name and a length of
            // 255, rather than through HasColumnName.
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.SortOrder).HasColumnName("SortOrder");
            builder.Property(t => t.Position).HasColumnName("Position");
        }

        /// <summary>
        /// Mappings for LocalResourceCustomFieldValueData
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<LocalResourceCustomFieldValueData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_LocalResourceCustomFieldValue");

            // Deleting a custom field deletes its values. Combined with the proposal cascade
            // above, deleting a proposal removes its fields and then their values.
            builder.HasOne(f => f.LocalResourceCustomField)
                .WithMany(p => p.Values)
                .HasForeignKey(fk => fk.LocalResourceCustomFieldId)
                .HasConstraintName("FK_LocalResCustomFldVal_LocalResCustomFld_LocalResCustomFldId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("LocalResourceCustomFieldValue");
            // ValueGeneratedNever means the database will not generate this Id. Code creating a
            // value must assign a unique Id before saving, or the insert will fail on the primary
            // key.
            builder.Property(t => t.Id).HasColumnName("Id").ValueGeneratedNever();
            builder.Property(t => t.LocalResourceCustomFieldId).HasColumnName("LocalResourceCustomFieldId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            // Description goes through the shared AddDescriptionColumn helper with a length of
            // 255, matching the way Name is mapped.
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
        }

        #endregion
    }
}
