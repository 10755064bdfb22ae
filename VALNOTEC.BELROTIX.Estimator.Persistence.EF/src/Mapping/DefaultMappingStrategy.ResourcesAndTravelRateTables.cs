/*
 * Maps the resource and travel entity classes onto relational tables through Entity Framework
 * Core's fluent API, one Configure overload per entity type. Each overload sets the primary key,
 * the relationships with their constraint names and delete rules, then the table name and column
 * mappings. Name and Description columns go through the shared AddNameColumn and
 * AddDescriptionColumn helpers. The methods are virtual, so a derived strategy can override the
 * mapping for a single entity and keep the rest.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using NodaTime;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    /// <summary>
    /// The default mapping strategy.
    /// </summary>
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        /// <summary>
        /// Configure the requested entity type builder.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public virtual void Configure(EntityTypeBuilder<ResourceFieldValueData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_ResourceFieldValue");

            // Cascade delete means removing a resource field also removes all of its values, so
            // callers need not delete them first.
            builder.HasOne(t => t.ResourceField)
                .WithMany(p => p.Values)
                .HasForeignKey(fk => fk.ResourceFieldId)
                .HasConstraintName("FK_ResourceFieldValue_ResourceField_ResourceFieldId")
                .OnDelete(DeleteBehavior.Cascade);

            // The uniqueness is scoped to the parent field, so two fields may each have a value
            // named "High", but one field cannot hold that name twice.
            builder.HasIndex(t => new { t.ResourceFieldId, t.Name })
                .IsUnique()
                .HasName("AK1_ResourceFieldValue");

            builder.ToTable("ResourceFieldValue");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ResourceFieldId).HasColumnName("ResourceFieldId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
            builder.Property(t => t.Conflicted).HasColumnName("Conflicted");
        }

        /// <summary>
        /// Configure the requested entity type builder.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public virtual void Configure(EntityTypeBuilder<ResourceData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_Resource");

            // As with field values, deleting a resource library cascades to every resource it
            // contains.
            builder.HasOne(t => t.ResourceLibrary)
                .WithMany(p => p.Resources)
                .HasForeignKey(fk => fk.ResourceLibraryId)
                .HasConstraintName("FK_Resource_ResourceLibrary_ResourceLibraryId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("Resource");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ResourceLibraryId).HasColumnName("ResourceLibraryId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
            builder.Property(t => t.Type).HasColumnName("Type").HasMaxLength(255);
            builder.Property(t => t.Class).HasColumnName("Class").HasMaxLength(255);
            // Unlike Type and Class, which only get a length cap and may stay empty, InputType is
            // mapped as NOT NULL, so saving a resource without it fails at the database.
            builder.Property(t => t.InputType).HasColumnName("InputType").HasMaxLength(255).IsRequired();
            builder.Property(t => t.Conflicted).HasColumnName("Conflicted");
        }

        /// <summary>
        /// Configure the requested entity type builder.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public virtual void Configure(EntityTypeBuilder<TravelExpenseDefinitionData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_TravelExpenseDefinition");

            // The constraint name is abbreviated while the other names spell out the full words.
            builder.HasOne(t => t.TravelExpenseDefinitionLibrary)
                .WithMany(p => p.TravelExpenseDefinitions)
                .HasForeignKey(fk => fk.TravelExpenseLibraryId)
                .HasConstraintName("FK_TravelExpDef_TravelExpDefLibrary_TravelExpDefLibraryId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("TravelExpenseDefinition");
            builder.Property(t => t.Id).HasColumnName("Id");
            // The property name and the column name differ here, so raw SQL must use
            // TravelExpenseDefinitionLibraryId.
            builder.Property(t => t.TravelExpenseLibraryId).HasColumnName("TravelExpenseDefinitionLibraryId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            // Position, Type and DefaultQuantityFormula are all forced NOT NULL, so each
            // definition must carry them before it is saved.
            builder.Property(t => t.Position).HasColumnName("Position").IsRequired();
            builder.Property(t => t.Type).HasColumnName("Type").IsRequired();
            builder.Property(t => t.DefaultQuantityFormula).HasColumnName("DefaultQuantityFormula").IsRequired();
        }

        /// <summary>
        /// Configure the requested entity type builder.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public virtual void Configure(EntityTypeBuilder<TravelRateTableData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_TravelRateTable");

            // In a one-to-one link EF cannot tell which side holds the key, so the generic
            // HasForeignKey names the travel rate table as the dependent; each proposal therefore
            // has at most one table, and deleting the proposal deletes it.
            builder.HasOne(t => t.Proposal)
                .WithOne(p => p.TravelRateTable)
                .HasForeignKey<TravelRateTableData>(fk => fk.ProposalId)
                .HasConstraintName("FK_TravelRateTable_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("TravelRateTable");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
            builder.Property(t => t.EnableWeeklyRentalCarRate).HasColumnName("EnableWeeklyRentalCarRate");
            builder.Property(t => t.EnableWeeklyRentalCarQuantity).HasColumnName("EnableWeeklyRentalCarQuantity");
            builder.Property(t => t.EnableMonthlyRentalCarRate).HasColumnName("EnableMonthlyRentalCarRate");
            builder.Property(t => t.EnableMonthlyRentalCarQuantity).HasColumnName("EnableMonthlyRentalCarQuantity");
            builder.Property(t => t.DaysPerWeek).HasColumnName("DaysPerWeek");
            // With a database default, EF leaves the column out of the INSERT when the property
            // still holds the CLR default, so a new table saved with DaysPerMonth 0 is stored as
            // 28. DaysPerWeek has no default and is stored as given.
            builder.Property(t => t.DaysPerMonth).HasColumnName("DaysPerMonth").HasDefaultValue(28);
            builder.Property(t => t.Timescale).HasColumnName("Timescale");
            builder.Property(t => t.Conflicted).HasColumnName("Conflicted");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        /// <summary>
        /// Configure the requested entity type builder.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public virtual void Configure(EntityTypeBuilder<TravelRateTableElementData> builder)
        {
            // The composite key allows one element per destination within a table, so adding the
            // same destination to a table twice violates the key.
            builder.HasKey(t => new { t.DestinationId, t.TravelRateTableId }).HasName("PK_TravelRateTableElement");

            builder.HasOne(t => t.TravelRateTable)
                .WithMany(p => p.Elements)
                .HasForeignKey(fk => fk.TravelRateTableId)
                .HasConstraintName("FK_TravelRateTableElement_TravelRateTable_TravelRateTableId")
                .OnDelete(DeleteBehavior.Cascade);

            // Restrict means a destination cannot be deleted while an element still points to it.
            // Because the link is one-to-one, each destination backs at most one element across
            // all tables.
            builder.HasOne(t => t.Destination)
                .WithOne(p => p.TravelElement)
                .HasForeignKey<TravelRateTableElementData>(fk => fk.DestinationId)
                .HasConstraintName("FK_TravelRateTableElement_Destination_DestinationId")
                .OnDelete(DeleteBehavior.Restrict);

            // Many elements may share one resource, but Restrict blocks deleting that resource
            // until those elements are removed or repointed. Deleting the owning travel rate table
            // instead cascades to its elements.
            builder.HasOne(t => t.Resource)
                .WithMany(p => p.TravelElements)
                .HasForeignKey(fk => fk.ResourceId)
                .HasConstraintName("FK_TravelRateTableElement_Resource_ResourceId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("TravelRateTableElement");
            // There is no Id column; the two key parts above identify the row.
            builder.Property(t => t.DestinationId).HasColumnName("DestinationId");
            builder.Property(t => t.TravelRateTableId).HasColumnName("TravelRateTableId");
            builder.Property(t => t.ResourceId).HasColumnName("ResourceId");
            builder.Property(t => t.Comment).HasColumnName("Comment");
        }
    }
}
