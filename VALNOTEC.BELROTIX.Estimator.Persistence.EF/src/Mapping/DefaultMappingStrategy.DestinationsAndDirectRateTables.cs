/*
 * Maps four persistence entities onto their tables through EF Core's fluent builders:
 * destinations, direct rate tables, direct rate table elements, and default travel resource field
 * rows. Each Configure overload sets the primary key and its constraint name, then the
 * relationships to neighbouring entities with explicit foreign key names and delete behaviours,
 * and finally the table and column names. The overloads share no state, so they can run in any
 * order, and the model only takes these settings if something hands each entity's builder to the
 * matching overload.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    /// <summary>
    /// Specifies the default configuration applied to the mapped entities.
    /// </summary>
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        #region IMappingStrategy Members

        /// <summary>
        /// Specifies default configuration for the given entity type, and its neighbors.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<DefaultTravelResourceFieldInfoData> builder)
        {
            // The row is identified by destination, travel rate table and resource field together,
            // so a destination and table pair holds at most one default entry per resource field.
            builder.HasKey(t => new { t.DestinationId, t.TravelRateTableId, t.ResourceFieldId }).HasName("PK_DefaultTravelResourceFieldInfo");

            // The principal is matched on its DestinationId and TravelRateTableId pair rather than
            // on its own key, so EF Core must treat that pair as a key of the travel rate element.
            // Deleting that element removes its default field rows with it.
            builder.HasOne(t => t.TravelRateElement).WithMany(p => p.DefaultResourceFields)
                   .HasForeignKey(fk => new { fk.DestinationId, fk.TravelRateTableId })
                   .HasPrincipalKey(t => new { t.DestinationId, t.TravelRateTableId })
                   .HasConstraintName("FK_DefTvlResFldInfo_TravelElement_DestinationId")
                   .OnDelete(DeleteBehavior.Cascade);

            // Indexes the two-column foreign key under an explicit name instead of the one EF Core
            // would generate.
            builder.HasIndex(index => new {index.DestinationId, index.TravelRateTableId}).HasName("IX_DefTvlResFldInfo_DestinationId_TrlRateTableId");

            // Restrict means a resource field still used by a default row cannot be deleted until
            // that row is gone.
            builder.HasOne(t => t.ResourceField).WithMany(p => p.DefaultTravelResourceFields)
                   .HasForeignKey(fk => fk.ResourceFieldId)
                   .HasConstraintName("FK_DefTvlResFldInfo_ResourceField_ResourceFieldId")
                   .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(t => t.ResourceFieldValue).WithMany(p => p.DefaultTravelResourceFields)
                   .HasForeignKey(fk => fk.ResourceFieldValueId)
                   .HasConstraintName("FK_DefTvlResFldInfo_ResourceFieldValue_ResourceFieldValueId")
                   .OnDelete(DeleteBehavior.Restrict);

            // Column names are set explicitly, so renaming a property does not rename its column.
            builder.ToTable("DefaultTravelResourceFieldInfo");
            builder.Property(t => t.DestinationId).HasColumnName("DestinationId");
            builder.Property(t => t.TravelRateTableId).HasColumnName("TravelRateTableId");
            builder.Property(t => t.ResourceFieldId).HasColumnName("ResourceFieldId");
            builder.Property(t => t.ResourceFieldValueId).HasColumnName("ResourceFieldValueId");
        }

        /// <summary>
        /// Specifies default configuration for the given entity type, and its neighbors.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<DestinationData> builder)
        {
            // Destinations use a single Id key, unlike the composite keys of the element tables in
            // this class.
            builder.HasKey(t => t.Id).HasName("PK_Destination");

            // Removing a destination library also removes every destination in it.
            builder.HasOne(t => t.DestinationLibrary).WithMany(p => p.Destinations)
                   .HasForeignKey(fk => fk.DestinationLibraryId)
                   .HasConstraintName("FK_Destination_DestinationLibrary_DestinationLibraryId")
                   .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("Destination");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.DestinationLibraryId).HasColumnName("DestinationLibraryId");
            // Name and Description are mapped through the shared column helpers, each given a
            // length of 255.
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
            builder.Property(t => t.Conflicted).HasColumnName("Conflicted");
        }

        /// <summary>
        /// Specifies default configuration for the given entity type, and its neighbors.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<DirectRateTableData> builder)
        {
            // A direct rate table has three one-to-one links, and in each of them this table holds
            // the foreign key.
            builder.HasKey(t => t.Id).HasName("PK_DirectRateTable");

            // Because this side holds ProposalId in a one-to-one relationship, a proposal can own
            // at most one direct rate table, and deleting the proposal deletes that table.
            builder.HasOne(t => t.Proposal).WithOne(p => p.DirectRateTable)
                   .HasForeignKey<DirectRateTableData>(fk => fk.ProposalId)
                   .HasConstraintName("FK_DirectRateTable_Proposal_ProposalId")
                   .OnDelete(DeleteBehavior.Cascade);

            // Restrict stops an indirect rate table from being deleted while a direct rate table
            // still points at it.
            builder.HasOne(t => t.IndirectRateTable).WithOne(p => p.DirectRateTable)
                   .HasForeignKey<DirectRateTableData>(fk => fk.IndirectRateTableId)
                   .HasConstraintName("FK_DirectRateTable_IndirectRateTable_IndirectRateTableId")
                   .OnDelete(DeleteBehavior.Restrict);

            // This link is also restricted on delete, but its foreign key is made optional below,
            // so a direct rate table may exist without a rate band table.
            builder.HasOne(t => t.RateBandTable).WithOne(p => p.DirectRateTable)
                   .HasForeignKey<DirectRateTableData>(fk => fk.RateBandTableId)
                   .HasConstraintName("FK_DirectRateTable_RateBandTable_RateBandTableId")
                   .OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("DirectRateTable");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
            builder.Property(t => t.IndirectRateTableId).HasColumnName("IndirectRateTableId");
            // IsRequired(false) lets RateBandTableId hold null in the database.
            builder.Property(t => t.RateBandTableId).HasColumnName("RateBandTableId").IsRequired(false);
            builder.Property(t => t.Conflicted).HasColumnName("Conflicted");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        /// <summary>
        /// Specifies default configuration for the given entity type, and its neighbors.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<DirectRateTableElementData> builder)
        {
            // An element is keyed by the pair of resource and direct rate table, so each resource
            // appears at most once within one table.
            builder.HasKey(t => new { t.ResourceId, t.DirectRateTableId }).HasName("PK_DirectRateTableElement");

            builder.HasOne(t => t.DirectRateTable).WithMany(p => p.Elements)
                   .HasForeignKey(fk => fk.DirectRateTableId)
                   .HasConstraintName("FK_DirectRateTableElement_DirectRateTable_DirectRateTableId")
                   .OnDelete(DeleteBehavior.Cascade);

            // As a one-to-one link whose foreign key is ResourceId, this lets EF Core treat
            // ResourceId as unique on its own, so a resource can belong to only one element in any
            // table. Resources stay in place when their element is deleted, and cannot be deleted
            // while an element refers to them.
            builder.HasOne(t => t.Resource).WithOne(p => p.DirectRateTableElement)
                   .HasForeignKey<DirectRateTableElementData>(fk => fk.ResourceId)
                   .HasConstraintName("FK_DirectRateTableElement_Resource_ResourceId")
                   .OnDelete(DeleteBehavior.Restrict);

            // The indirect pool, rate band and accounting calendar links are all many-to-one and
            // restricted, so any of them can be shared by many elements and cannot be deleted
            // while still referenced.
            builder.HasOne(t => t.IndirectPool).WithMany(p => p.DirectRateTableElements)
                   .HasForeignKey(fk => fk.IndirectPoolId)
                   .HasConstraintName("FK_DirectRateTableElement_IndirectPool_IndirectPoolId")
                   .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(t => t.RateBand).WithMany(p => p.DirectRateTableElements)
                   .HasForeignKey(fk => fk.RateBandId)
                   .HasConstraintName("FK_DirectRateTableElement_RateBand_RateBandId")
                   .OnDelete(DeleteBehavior.Restrict);

            // Restrict blocks deleting an accounting calendar that any element still uses.
            builder.HasOne(t => t.AccountingCalendar).WithMany(p => p.DirectRateTableElements)
                .HasForeignKey(fk => fk.AccountingCalendarId)
                .HasConstraintName("FK_DirectRateTableElement_AccCalendar_AccCalendarId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("DirectRateTableElement");
            builder.Property(t => t.ResourceId).HasColumnName("ResourceId");
            builder.Property(t => t.DirectRateTableId).HasColumnName("DirectRateTableId");
            builder.Property(t => t.IndirectPoolId).HasColumnName("IndirectPoolId");
            builder.Property(t => t.RateBandId).HasColumnName("RateBandId");
            builder.Property(t => t.AccountingCalendarId).HasColumnName("AccountingCalendarId");
            builder.Property(t => t.DefaultRate).HasColumnName("DefaultRate");
            // The database supplies -1 for BTLPosition whenever an insert leaves the column out.
            builder.Property(t => t.BTLPosition).HasColumnName("BTLPosition").HasDefaultValue((short)-1);
        }

        #endregion
    }
}
