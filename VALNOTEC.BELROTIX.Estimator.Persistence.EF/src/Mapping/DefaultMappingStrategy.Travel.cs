/*
 * Maps the travel entities and their custom-field link rows onto relational tables using EF Core's
 * fluent API. Each virtual Configure overload receives the builder for one entity type and sets
 * its key, relationships, delete behavior and column names. The overloads share no state, so they
 * can run in any order. Cascade deletes flow from a proposal breakdown structure to its travel,
 * from a travel expense to its resource-field rows, and from a travel to its local custom-field
 * rows. Deletes of referenced lookup rows are restricted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        /// <summary>
        /// Configures the rows that attach a resource field definition to one travel expense. The
        /// property ResourceFieldId is stored in column DefinitionId and ResourceFieldValueId in
        /// column ValueId.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelExpenseResourceFieldInfoData> builder)
        {
            // The key holds the definition plus both expense key parts, so one expense can carry
            // each definition only once. A second row for the same expense and definition violates
            // the primary key.
            builder.HasKey(t => new
                {
                    t.ResourceFieldId,
                    t.TravelExpenseId,
                    t.TravelId,
                })
                .HasName("PK_TravelExpenseResourceFieldInfo");
            // The foreign key has two parts, matched through HasPrincipalKey against the pair
            // TravelExpenseId and TravelId on the expense. EF therefore needs that pair to be
            // unique on the expense side. Deleting an expense cascades to these rows.
            builder.HasOne(t => t.TravelExpense)
                .WithMany(p => p.ResourceFields)
                .HasForeignKey(fk => new
                            {
                                fk.TravelExpenseId,
                                fk.TravelId
                            })
                .HasPrincipalKey(t => new
                            {
                                t.TravelExpenseId,
                                t.TravelId
                            })
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TravelExpenseRF_TravelExpense_TravelExpenseId");


            // Gives the two-column foreign key a named index.
            builder.HasIndex(index => new
                {
                    index.TravelExpenseId,
                    index.TravelId
                })
                .HasName("IX_TravelExpenseResFieldInfo_TravelExpenseId_TravelId");

            // TravelId also forms part of the composite expense key, so one column serves both
            // relationships. Restrict makes a travel delete fail while rows still point at it
            // through this link.
            builder.HasOne(i => i.Travel)
                .WithMany(t => t.ExpenseResourceFields)
                .HasForeignKey(fk => fk.TravelId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_TravelExpenseRF_Travel_TravelId");

            // Restrict stops a field definition from being deleted while any expense still uses
            // it.
            builder.HasOne(t => t.ResourceField)
                .WithMany(p => p.TravelExpenseResourceFields)
                .HasForeignKey(fk => fk.ResourceFieldId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_TravelExpenseRF_ResourceField_ResourceFieldId");

            // The value link is restricted in the same way, and ValueId is mapped as required
            // below.
            builder.HasOne(t => t.ResourceFieldValue)
                .WithMany(p => p.TravelExpenseResourceFields)
                .HasForeignKey(fk => fk.ResourceFieldValueId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_TravelExpenseRF_ResourceFldValue_ResourceFldValueId");

            builder.ToTable("TravelExpenseResourceFieldInfo");
            builder.Property(t=>t.TravelExpenseId).HasColumnName("TravelExpenseId");
            builder.Property(t=>t.TravelId).HasColumnName("TravelId");
            builder.Property(t => t.ResourceFieldId).HasColumnName("DefinitionId").IsRequired();
            builder.Property(t => t.ResourceFieldValueId).HasColumnName("ValueId").IsRequired();
        }
        /// <summary>
        /// Configures per-travel values for local custom fields. As in the expense mapping, the
        /// definition and value keys are stored in the columns DefinitionId and ValueId.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelLocalResourceCustomFieldInfoData> builder)
        {            
            // The key pairs a travel with a definition, so each travel holds at most one value per
            // local field. For example, a second row with TravelId 7 and DefinitionId 3 is
            // rejected.
            builder.HasKey(t => new
                {
                    t.TravelId,
                    t.LocalResourceCustomFieldId
                })
                .HasName("PK_TravelLocalResourceFieldInfo");

            builder.ToTable("TravelLocalResourceFieldInfo");

            // Unlike the expense rows, these rows are removed together with their travel.
            builder.HasOne(i => i.Travel)
                .WithMany(a => a.LocalResourceCustomFields)
                .HasForeignKey(fk => fk.TravelId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TravelLocalResourceFieldInfo_Travel_TravelId");

            builder.HasOne(i => i.LocalResourceCustomField)
                .WithMany(t => t.TravelInfos)
                .HasForeignKey(fk => fk.LocalResourceCustomFieldId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_TravelLocalResFldInfo_LocalResourceCustomField_DefinitionId");

            builder.HasOne(i => i.LocalResourceCustomFieldValue)
                .WithMany(t => t.TravelInfos)
                .HasForeignKey(fk => fk.LocalResourceCustomFieldValueId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_TravelLocalResFldInfo_LocalResourceCustomFieldValue_ValueId");

            builder.Property(t => t.TravelId).HasColumnName("TravelId").IsRequired();
            builder.Property(t => t.LocalResourceCustomFieldId).HasColumnName("DefinitionId").IsRequired();
            builder.Property(t => t.LocalResourceCustomFieldValueId).HasColumnName("ValueId").IsRequired();
        }
        /// <summary>
        /// Configures the Travel table and its links to breakdown structure, destination, resource,
        /// indirect pool, rate band and locks.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelData> builder)
        {
            builder.HasKey(a => a.Id).HasName("PK_Travel");

            // Deleting a breakdown structure cascades to its travel rows.
            builder.HasOne(a => a.ProposalBreakdownStructure)
                .WithMany(p => p.Travel)
                .HasForeignKey(fk => fk.ProposalBreakdownStructureId)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_Travel_ProposalBreakdownStructure_TravelId");

            builder.HasOne(a => a.Destination)
                    .WithMany(p => p.Trips)
                    .HasForeignKey(fk => fk.DestinationId)
                    .OnDelete(DeleteBehavior.Restrict)
                    .HasConstraintName("FK_Travel_Destination_DestinationId");

            builder.HasOne(a => a.Resource)
                    .WithMany(p => p.Trips)
                    .HasForeignKey(fk => fk.ResourceId)
                    .OnDelete(DeleteBehavior.Restrict)
                    .HasConstraintName("FK_Travel_Resource_ResourceId");

            // The indirect pool and rate band links are optional, as shown by IsRequired(false)
            // below. They are still restricted, so a referenced pool or band cannot be deleted.
            builder.HasOne(a => a.IndirectPool)
                    .WithMany(p => p.Trips)
                    .HasForeignKey(fk => fk.IndirectPoolId)
                    .OnDelete(DeleteBehavior.Restrict)
                    .HasConstraintName("FK_Travel_IndirectPool_IndirectPoolId");

            builder.HasOne(a => a.RateBand)
                .WithMany(p => p.Trips)
                .HasForeignKey(fk => fk.RateBandId)
                .OnDelete(DeleteBehavior.Restrict)
                .HasConstraintName("FK_Travel_RateBand_RateBandId");

            // Locks join through their SourceId. No OnDelete is set here, so EF's default delete
            // behavior for this relationship applies.
            builder.HasMany(t => t.Locks)
                .WithOne(w => w.TravelData)
                .HasForeignKey(w => w.SourceId)
                .HasConstraintName("FK_Travel_TripsLocks_SourceId");

            builder.ToTable("Travel");
            builder.Property(a => a.Id).HasColumnName("Id");
            builder.Property(a => a.ProposalBreakdownStructureId).HasColumnName("ProposalBreakdownStructureId");
            // The column is set through the AddNameColumn extension with a length argument of 255.
            builder.Property(a => a.Name).AddNameColumn("Name", 255);
            builder.Property(a => a.DestinationId).HasColumnName("DestinationId").IsRequired();
            builder.Property(a => a.ResourceId).HasColumnName("ResourceId").IsRequired();
            builder.Property(a => a.IndirectPoolId).HasColumnName("IndirectPoolId").IsRequired(false);
            builder.Property(a => a.RateBandId).HasColumnName("RateBandId").IsRequired(false);

            // Timestamp is mapped only as a required column here. No concurrency-token setting is
            // made for it in this method.
            builder.Property(a => a.Timestamp).HasColumnName("Timestamp").IsRequired();
        }
    }
}
