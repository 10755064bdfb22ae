/*
 * Configures the Entity Framework Core table mapping for four entity types: accounting calendars,
 * curves, default resource field infos and default travel expense resource field infos. Each
 * Configure overload works only on the builder it is given and sets the primary key, the
 * relationships with their constraint names and delete behavior, the table name and the column
 * names. The overloads share no state and do not depend on one another, so they can run in any
 * order. They are virtual, so a subclass can replace the mapping of a single entity.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        public virtual void Configure(EntityTypeBuilder<AccountingCalendarData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_AccountingCalendar");

            // Deleting an accounting calendar library also deletes all of its calendars.
            builder.HasOne(t => t.AccountingCalendarLibrary)
                .WithMany(p => p.AccountingCalendars)
                .HasForeignKey(fk => fk.AccountingCalendarLibraryId)
                .HasConstraintName("FK_AccCalendar_AccCalendarLibrary_AccCalendarLibraryId")
                .OnDelete(DeleteBehavior.Cascade);

            // This is a one-to-one relationship whose foreign key AccountingCalendarId sits on
            // ProposalGeneralInfoData, which makes the calendar the principal. No OnDelete is set,
            // so EF Core's convention decides the delete behavior, and that depends on whether
            // AccountingCalendarId is nullable.
            builder.HasOne(p => p.ProposalGeneralInfoData)
                .WithOne(i => i.AccountingCalendarData)
                .HasForeignKey<ProposalGeneralInfoData>(fk => fk.AccountingCalendarId)
                .HasConstraintName("FK_AccCalendar_ProposalGeneralInfo_AccountingCalendarId");

            builder.ToTable("AccountingCalendar");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.AccountingCalendarLibraryId).HasColumnName("AccountingCalendarLibraryId");
            builder.Property(t => t.Name)
                .AddNameColumn("Name", 255);

            builder.Property(t => t.Description)
                .AddDescriptionColumn("Description", 255);

            builder.Property(t => t.Conflicted).HasColumnName("Conflicted");
            // IsRequired makes the column non-nullable, so a calendar cannot be saved without
            // AccountingHours.
            builder.Property(t => t.AccountingHours).HasColumnName("AccountingHours").IsRequired();
        }

        public virtual void Configure(EntityTypeBuilder<CurveData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_Curve");

            // Deleting a curve library also deletes its curves.
            builder.HasOne(t => t.CurveLibrary)
                .WithMany(p => p.Curves)
                .HasForeignKey(fk => fk.CurveLibraryId)
                .HasConstraintName("FK_Curve_CurveLibrary_CurveLibraryId")
                .OnDelete(DeleteBehavior.Cascade);

            // The unique index lets one library hold two curves with the same Name only when their
            // Type differs. For example, two "Linear" curves with different types are accepted,
            // but a second "Linear" curve of the same type in the same library is rejected by the
            // database.
            builder.HasIndex(i => new
            {
                i.CurveLibraryId,
                i.Name,
                i.Type
            })
                .HasName("AK1_Curve")
                .IsUnique();

            builder.ToTable("Curve");
            builder.Property(t => t.Id).HasColumnName("Id");
            builder.Property(t => t.CurveLibraryId).HasColumnName("CurveLibraryId");
            builder.Property(t => t.Name)
                .AddNameColumn("Name", 255);

            builder.Property(t => t.Description)
                .AddDescriptionColumn("Description", 255);

            builder.Property(t => t.Type)
                .HasColumnName("Type").IsRequired();

            builder.Property(t => t.Conflicted).HasColumnName("Conflicted");
            // WeightValues is required and its column length is capped at 2000, so longer values
            // fail when they are saved.
            builder.Property(t => t.WeightValues).HasColumnName("WeightValues").HasMaxLength(2000).IsRequired();
        }

        public virtual void Configure(EntityTypeBuilder<DefaultResourceFieldInfoData> builder)
        {
            // With this composite key, each resource in a direct rate table can have at most one
            // default row per resource field. ResourceFieldValueId is not part of the key, so it
            // holds the chosen value.
            builder.HasKey(t => new
            {
                t.ResourceId,
                t.DirectRateTableId,
                t.ResourceFieldId
            }).HasName("PK_DefaultResourceField");

            // The two-column foreign key points at the ResourceId and DirectRateTableId pair of
            // DirectRateTableElement through HasPrincipalKey. EF Core treats that pair as an
            // alternate key there if it is not already the primary key. Deleting the element
            // removes its default rows.
            builder.HasOne(t => t.DirectRateTableElement)
                .WithMany(p => p.DefaultResourceFields)
                .HasForeignKey(fk => new
                {
                    fk.ResourceId,
                    fk.DirectRateTableId
                })
                .HasPrincipalKey(t => new
                {
                    t.ResourceId,
                    t.DirectRateTableId,
                })
                .HasConstraintName("FK_DefaultResourceField_DirectRateTableElement_ResourceId")
                .OnDelete(DeleteBehavior.Cascade);

            // Restrict blocks deleting a ResourceField while default rows still reference it, so
            // those rows must be deleted first.
            builder.HasOne(t => t.ResourceField)
                .WithMany(p => p.DefaultResourceFields)
                .HasForeignKey(fk => fk.ResourceFieldId)
                .HasConstraintName("FK_DefaultResourceField_ResourceField_ResourceFieldId")
                .OnDelete(DeleteBehavior.Restrict);

            // Restrict also blocks deleting a referenced ResourceFieldValue.
            builder.HasOne(t => t.ResourceFieldValue)
                .WithMany(p => p.DefaultResourceFields)
                .HasForeignKey(fk => fk.ResourceFieldValueId)
                .HasConstraintName("FK_DefaultResourceField_ResourceFieldValue_ResourceFieldValueId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("DefaultResourceFieldInfo");
            builder.Property(t => t.ResourceId).HasColumnName("ResourceId");
            builder.Property(t => t.DirectRateTableId).HasColumnName("DirectRateTableId");
            builder.Property(t => t.ResourceFieldId).HasColumnName("ResourceFieldId");
            builder.Property(t => t.ResourceFieldValueId).HasColumnName("ResourceFieldValueId");
        }

        public virtual void Configure(EntityTypeBuilder<DefaultTravelExpenseResourceFieldInfoData> builder)
        {
            // With this four-part key, each travel expense element can have at most one default
            // row per resource field.
            builder.HasKey(t => new
            {
                t.DestinationId,
                t.TravelRateTableId,
                t.TravelExpenseDefinitionId,
                t.ResourceFieldId
            }).HasName("PK_DefaultTravelExpenseResourceFieldInfo");

            // The three-column foreign key matches the DestinationId, TravelRateTableId and
            // TravelExpenseDefinitionId of TravelExpenseElement. Cascade deletes the defaults
            // together with the element.
            builder.HasOne(t => t.TravelExpenseElement)
                .WithMany(p => p.DefaultResourceFields)
                .HasForeignKey(fk => new
                {
                    fk.DestinationId,
                    fk.TravelRateTableId,
                    fk.TravelExpenseDefinitionId,
                })
                .HasPrincipalKey(t => new
                {
                    t.DestinationId,
                    t.TravelRateTableId,
                    t.TravelExpenseDefinitionId,
                })
                .HasConstraintName("FK_DefTvlExpResFldInfo_TravelExpenseElement_DestinationId")
                .OnDelete(DeleteBehavior.Cascade);

            // This named non-unique index covers lookups by the three columns of the travel
            // expense element.
            builder.HasIndex(index => new
            {
                index.DestinationId,
                index.TravelRateTableId,
                index.TravelExpenseDefinitionId,
            })
                .HasName("IX_DefTvlExpResFldInfo_DestinationId_TrlRateTableId_TrlExpDefId");

            // Restrict blocks deleting a ResourceField while travel expense defaults still
            // reference it.
            builder.HasOne(t => t.ResourceField)
                .WithMany(p => p.DefaultTravelExpenseResourceFields)
                .HasForeignKey(fk => fk.ResourceFieldId)
                .HasConstraintName("FK_DefTvlExpResFldInfo_ResourceField_ResourceFieldId")
                .OnDelete(DeleteBehavior.Restrict);

            // Restrict also blocks deleting a referenced ResourceFieldValue, so the default rows
            // that point to it must be deleted first.
            builder.HasOne(t => t.ResourceFieldValue)
                .WithMany(p => p.DefaultTravelExpenseResourceFields)
                .HasForeignKey(fk => fk.ResourceFieldValueId)
                .HasConstraintName("FK_DefTvlExpResFldInfo_ResourceFieldValue_ResourceFieldValueId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("DefaultTravelExpenseResourceFieldInfo");
            builder.Property(t => t.DestinationId).HasColumnName("DestinationId");
            builder.Property(t => t.TravelRateTableId).HasColumnName("TravelRateTableId");
            builder.Property(t => t.TravelExpenseDefinitionId).HasColumnName("TravelExpenseDefinitionId");
            builder.Property(t => t.ResourceFieldId).HasColumnName("ResourceFieldId");
            builder.Property(t => t.ResourceFieldValueId).HasColumnName("ResourceFieldValueId");
        }
    }
}
