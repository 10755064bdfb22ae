/*
 * Maps the per-proposal library entities and their child rows to database tables through Entity
 * Framework Core fluent configuration, giving each table its name, key, constraint names, columns
 * and delete behaviour. Every library and the rate band table hang one-to-one off a proposal and
 * cascade-delete with it, so removing a proposal also removes those rows and, through them, the
 * rate bands, resource fields and table elements they own. Each overload is virtual, so a derived
 * strategy can replace the mapping for a single entity type.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        #region IMappingStrategy Members

        public virtual void Configure(EntityTypeBuilder<RateBandLibraryData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_RateBandLibrary");

            // The foreign key sits on the library side, so Entity Framework Core enforces at most
            // one rate band library per proposal, and the library is deleted along with its
            // proposal.
            builder.HasOne(t => t.Proposal).WithOne(p => p.RateBandLibrary).HasForeignKey<RateBandLibraryData>(fk => fk.ProposalId).HasConstraintName("FK_RateBandLibrary_Proposal_ProposalId").OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("RateBandLibrary");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        /// <summary>
        /// Follows the same one-to-one, cascade-on-proposal pattern as the rate band library, keyed
        /// by its own Id.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<ResourceFieldLibraryData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_ResourceFieldLibrary");

            builder.HasOne(t => t.Proposal).WithOne(p => p.ResourceFieldLibrary).HasForeignKey<ResourceFieldLibraryData>(fk => fk.ProposalId).HasConstraintName("FK_ResourceFieldLibrary_Proposal_ProposalId").OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("ResourceFieldLibrary");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        /// <summary>
        /// Same pattern again: one resource library per proposal, removed when the proposal is
        /// removed.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<ResourceLibraryData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_ResourceLibrary");

            builder.HasOne(t => t.Proposal).WithOne(p => p.ResourceLibrary).HasForeignKey<ResourceLibraryData>(fk => fk.ProposalId).HasConstraintName("FK_ResourceLibrary_Proposal_ProposalId").OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("ResourceLibrary");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        /// <summary>
        /// Same pattern for the travel expense definition library.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<TravelExpenseDefinitionLibraryData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_TravelExpenseDefinitionLibrary");

            builder.HasOne(t => t.Proposal).WithOne(p => p.TravelExpenseDefinitionLibrary).HasForeignKey<TravelExpenseDefinitionLibraryData>(fk => fk.ProposalId).HasConstraintName("FK_TravelExpenseDefinitionLibrary_Proposal_ProposalId").OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("TravelExpenseDefinitionLibrary");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        public virtual void Configure(EntityTypeBuilder<RateBandData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_RateBand");

            // Many rate bands belong to one library, and deleting the library deletes all of its
            // bands.
            builder.HasOne(t => t.RateBandLibrary).WithMany(p => p.RateBands).HasForeignKey(fk => fk.RateBandLibraryId).HasConstraintName("FK_RateBand_RateBandLibrary_RateBandLibraryId").OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("RateBand");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.RateBandLibraryId).HasColumnName("RateBandLibraryId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
            // InputType cannot be null and holds at most 255 characters.
            builder.Property(t => t.InputType).HasColumnName("InputType").HasMaxLength(255).IsRequired();
            builder.Property(t => t.Conflicted).HasColumnName("Conflicted");
        }

        public virtual void Configure(EntityTypeBuilder<RateBandTableData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_RateBandTable");

            // A proposal has at most one rate band table, and the table is deleted with the
            // proposal.
            builder.HasOne(t => t.Proposal).WithOne(p => p.RateBandTable).HasForeignKey<RateBandTableData>(fk => fk.ProposalId).HasConstraintName("FK_RateBandTable_Proposal_ProposalId").OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("RateBandTable");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            builder.Property(t => t.Description).AddDescriptionColumn("Description", 255);
            builder.Property(t => t.IsOverride).HasColumnName("IsOverride");
        }

        public virtual void Configure(EntityTypeBuilder<RateBandTableElementData> builder)
        {
            // The composite key allows each pairing of a rate band and a table only once; neither
            // Id alone identifies an element.
            builder.HasKey(t => new { t.RateBandId, t.RateBandTableId }).HasName("PK_RateBandTableElement");

            // Deleting a rate band table cascades to all of its elements.
            builder.HasOne(t => t.RateBandTable).WithMany(p => p.Elements).HasForeignKey(fk => fk.RateBandTableId).HasConstraintName("FK_RateBandTableElement_RateBandTable_RateBandTableId").OnDelete(DeleteBehavior.Cascade);
            // Because this is one-to-one on RateBandId, a rate band can appear in at most one
            // element across all tables. Restrict means a rate band cannot be deleted while an
            // element still refers to it. For example, band 5 used by an element in table 2 can
            // only be deleted after that element is removed, either directly or by deleting table
            // 2.
            builder.HasOne(t => t.RateBand).WithOne(p => p.RateBandTableElement).HasForeignKey<RateBandTableElementData>(fk => fk.RateBandId).HasConstraintName("FK_RateBandTableElement_RateBand_RateBandId").OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("RateBandTableElement");

            builder.Property(t => t.RateBandId).HasColumnName("RateBandId");
            builder.Property(t => t.RateBandTableId).HasColumnName("RateBandTableId");
            builder.Property(t => t.BandType).HasColumnName("BandType").HasMaxLength(255).IsRequired();
            builder.Property(t => t.DefaultRate).HasColumnName("DefaultRate");
        }

        public virtual void Configure(EntityTypeBuilder<ResourceFieldData> builder)
        {
            builder.HasKey(t => t.Id).HasName("PK_ResourceField");

            builder.HasOne(t => t.ResourceFieldLibrary).WithMany(p => p.ResourceFields).HasForeignKey(fk => fk.ResourceFieldLibraryId).HasConstraintName("FK_ResourceField_ResourceFieldLibrary_ResourceFieldLibraryId").OnDelete(DeleteBehavior.Cascade);

            // Names must be unique within one library but may repeat across libraries. For
            // example, two fields named "Grade" in library 1 are rejected, while "Grade" in
            // library 1 and in library 2 are both accepted.
            builder.HasIndex(t => new { t.ResourceFieldLibraryId, t.Name }).IsUnique().HasName("AK1_ResourceField");

            builder.ToTable("ResourceField");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ResourceFieldLibraryId).HasColumnName("ResourceFieldLibraryId");
            builder.Property(t => t.Name).AddNameColumn("Name", 255);
            // DataType is required and limited to 20 characters, far shorter than the 255 allowed
            // for names, so longer type labels fail on save.
            builder.Property(t => t.DataType).HasColumnName("DataType").HasMaxLength(20).IsRequired();
            builder.Property(t => t.Position).HasColumnName("Position");
        }

        #endregion
    }
}
