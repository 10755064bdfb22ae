/*
 * Configures, through the Entity Framework Core fluent API, the tables, keys, foreign keys and
 * column names of the per-proposal libraries and the indirect-rate model. Each Configure overload
 * receives the builder for one entity type and sets its primary key name, its relationship to a
 * parent, its table and its columns. The calendar, curve, destination, indirect pool library and
 * indirect rate table entities each belong to a proposal one-to-one and are deleted with it by
 * cascade. Below those, pools belong to a pool library, rate table elements join one pool to one
 * rate table, and rate rows hang off an element by a composite key.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        #region Entity Create/UOW

        /// <summary>
        /// Maps the accounting calendar library as a one-to-one dependent of a proposal. Because
        /// ProposalId is the foreign key of a one-to-one relationship, EF Core makes it unique, so
        /// a proposal has at most one calendar library row, and deleting the proposal deletes that
        /// row.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<AccountingCalendarLibraryData> builder)
        {
            //==============================================================
            builder.HasKey(t => t.Id).HasName("PK_AccountingCalendarLibrary");

            //==============================================================
            builder.HasOne(t => t.Proposal)
                .WithOne(p => p.AccountingCalendarLibraryData)
                .HasForeignKey<AccountingCalendarLibraryData>(fk => fk.ProposalId)
                .HasConstraintName("FK_CalendarLibrary_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            //==============================================================
            builder.ToTable("AccountingCalendarLibrary");

            // Column names are set explicitly, so renaming a property in the data model does not
            // change the database column it reads and writes.
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        /// <summary>
        /// Same shape as the calendar library: one curve library per proposal, keyed by Id, found
        /// through a unique ProposalId and deleted with its proposal.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<CurveLibraryData> builder)
        {
            //==============================================================
            builder.HasKey(t => t.Id).HasName("PK_CurveLibrary");

            //==============================================================
            builder.HasOne(t => t.Proposal)
                .WithOne(p => p.CurveLibrary)
                .HasForeignKey<CurveLibraryData>(fk => fk.ProposalId)
                .HasConstraintName("FK_CurveLibrary_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);
            //==============================================================

            builder.ToTable("CurveLibrary");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        /// <summary>
        /// The destination library follows the same one-per-proposal, cascade-on-delete pattern as
        /// the other libraries in this region.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<DestinationLibraryData> builder)
        {
            //==============================================================
            builder.HasKey(t => t.Id).HasName("PK_DestinationLibrary");

            builder.HasOne(t => t.Proposal)
               .WithOne(p => p.DestinationLibrary)
               .HasForeignKey<DestinationLibraryData>(fk => fk.ProposalId)
               .HasConstraintName("FK_DestinationLibrary_Proposal_ProposalId")
               .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("DestinationLibrary");

            //==============================================================
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        /// <summary>
        /// Unlike the libraries, pools are one-to-many: a single pool library can hold many
        /// IndirectPool rows, and deleting the library cascades to all of its pools.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<IndirectPoolData> builder)
        {
            //==============================================================
            builder.HasKey(t => t.Id).HasName("PK_IndirectPool");

            //==============================================================
            builder.HasOne(t => t.IndirectPoolLibrary)
                .WithMany(p => p.IndirectPools)
                .HasForeignKey(fk => fk.IndirectPoolLibraryId)
                .HasConstraintName("FK_IndirectPool_IndirectPoolLibrary_IndirectPoolLibraryId")
                .OnDelete(DeleteBehavior.Cascade);

            //==============================================================
            builder.ToTable("IndirectPool");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.IndirectPoolLibraryId).HasColumnName("IndirectPoolLibraryId");
            // Name and Description go through the AddNameColumn and AddDescriptionColumn
            // extensions rather than HasColumnName, so their column settings come from those
            // helpers.
            builder.Property(t => t.Name).AddNameColumn("Name");
            builder.Property(t => t.Description).AddDescriptionColumn("Description");
            builder.Property(t => t.Conflicted).HasColumnName("Conflicted");
        }

        /// <summary>
        /// The pool library is the proposal-level parent of IndirectPool rows. Deleting a proposal
        /// removes the library, and that deletion cascades to its pools.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<IndirectPoolLibraryData> builder)
        {
            //==============================================================
            builder.HasKey(t => t.Id).HasName("PK_IndirectPoolLibrary");

            //==============================================================
            builder.HasOne(t => t.Proposal)
                .WithOne(p => p.IndirectPoolLibrary)
                .HasForeignKey<IndirectPoolLibraryData>(fk => fk.ProposalId)
                .HasConstraintName("FK_IndirectPoolLibrary_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            //==============================================================

            builder.ToTable("IndirectPoolLibrary");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.LastSync).HasColumnName("LastSync");
        }

        /// <summary>
        /// Each rate row is identified by pool, rate table and element name together. For pool 5 in
        /// table 2, the rows (5, 2, "A") and (5, 2, "B") can coexist, but a second (5, 2, "A")
        /// violates the key. The first two key parts also form the foreign key to the matching rate
        /// table element, so rates are deleted when that element is.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<IndirectRateInfoData> builder)
        {
            //==============================================================
            builder.HasKey(t => new
            {
                t.IndirectPoolId,
                t.IndirectRateTableId,
                t.IndirectElement,
            }).HasName("PK_IndirectRate");

            //==============================================================
            builder.HasOne(t => t.IndirectRateTableElement)
                .WithMany(e => e.Rates)
                .HasForeignKey(fk => new
                {
                    fk.IndirectPoolId,
                    fk.IndirectRateTableId
                })
                .HasConstraintName("FK_IndirectRate_IndirectRateTableElement_IndirectPoolId")
                .OnDelete(DeleteBehavior.Cascade);

            //==============================================================
            builder.ToTable("IndirectRate");

            builder.Property(t => t.IndirectPoolId).HasColumnName("IndirectPoolId");
            builder.Property(t => t.IndirectRateTableId).HasColumnName("IndirectRateTableId");
            // IndirectElement is part of the primary key, so it must be present and is capped at
            // 255 characters.
            builder.Property(t => t.IndirectElement).HasColumnName("IndirectElement").HasMaxLength(255).IsRequired();
            // Rates is required, so saving a rate row with a null Rates value is refused.
            builder.Property(t => t.Rates).HasColumnName("Rates").IsRequired();
        }

        /// <summary>
        /// The rate table is another one-per-proposal entity. Its elements, configured in the
        /// element mapping below, are deleted by cascade when the table is.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<IndirectRateTableData> builder)
        {
            //==============================================================
            builder.HasKey(t => t.Id).HasName("PK_IndirectRateTable");

            //==============================================================
            builder.HasOne(t => t.Proposal)
                .WithOne(p => p.IndirectRateTable)
                .HasForeignKey<IndirectRateTableData>(fk => fk.ProposalId)
                .HasConstraintName("FK_IndirectRateTable_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            //==============================================================
            builder.ToTable("IndirectRateTable");

            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.ProposalId).HasColumnName("ProposalId");
            builder.Property(t => t.Name).AddNameColumn("Name");
            builder.Property(t => t.Description).AddDescriptionColumn("Description");
            builder.Property(t => t.AlgorithmData).HasColumnName("AlgorithmData");
            builder.Property(t => t.TotalPriceElementName).AddDescriptionColumn("TotalPriceElementName");
            // Timescale is required and limited to 255 characters. AssetTable has the same length
            // limit but is not marked required.
            builder.Property(t => t.Timescale).HasColumnName("Timescale").HasMaxLength(255).IsRequired();
            builder.Property(t => t.AssetTable).HasColumnName("AssetTable").HasMaxLength(255);
            builder.Property(t => t.IsOverride).HasColumnName("IsOverride");
        }

        /// <summary>
        /// Each element links one pool to one rate table and is keyed by both ids. Deleting the
        /// rate table cascades to its elements, and from there to their rate rows.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<IndirectRateTableElementData> builder)
        {
            //==============================================================
            builder.HasKey(t => new
            {
                t.IndirectPoolId,
                t.IndirectRateTableId
            }).HasName("PK_IndirectRateTableElement");

            //==============================================================
            builder.HasOne(t => t.IndirectRateTable)
                .WithMany(p => p.Elements)
                .HasForeignKey(fk => fk.IndirectRateTableId)
                .HasConstraintName("FK_IndirectRateTableElem_IndirectRateTable_IndirectRateTableId")
                .OnDelete(DeleteBehavior.Cascade);

            // The pool relationship is one-to-one with IndirectPoolId as the foreign key, so EF
            // Core makes that column unique and a pool can appear in only one element across all
            // rate tables. Restrict means a pool cannot be deleted while its element row exists.
            // The element has to be removed first, for example through its rate table's cascade. A
            // pool library delete that cascades to such a pool is refused for the same reason.
            builder.HasOne(t => t.IndirectPool)
                .WithOne(p => p.IndirectRateTableElement)
                .HasForeignKey<IndirectRateTableElementData>(fk => fk.IndirectPoolId)
                .HasConstraintName("FK_IndirectRateTableElement_IndirectPool_IndirectPoolId")
                .OnDelete(DeleteBehavior.Restrict);

            //==============================================================
            builder.ToTable("IndirectRateTableElement");

            // The two key columns also serve as the foreign keys to IndirectPool and
            // IndirectRateTable, so this table has no separate relationship columns.
            builder.Property(t => t.IndirectPoolId).HasColumnName("IndirectPoolId");
            builder.Property(t => t.IndirectRateTableId).HasColumnName("IndirectRateTableId");
        }

        #endregion
    }
}
