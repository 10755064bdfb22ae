/*
 * Defines the Entity Framework Core mappings for proposals and their companion tables: keys, table
 * and column names, lengths, defaults, filtered unique indexes and relationships with their delete
 * rules. Each virtual Configure overload receives the builder for one data class and sets up only
 * that entity, so the overloads share no state and can run in any order. Timestamp, name and
 * description columns go through shared helper methods, so those columns are set up the same way
 * everywhere they are used.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    using System;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
    using NodaTime;
    using NodaTime.Serialization.JsonNet;

    public partial class DefaultMappingStrategy : IMappingStrategy
    { 
        public virtual void Configure(EntityTypeBuilder<ProposalLastAccessData> builder)
        {
            // The composite key allows one row per proposal and user, so recording a later access
            // by the same user must update that row, because inserting another would break the
            // key.
            builder.HasKey(t => new { ProposalId = t.ProposalId, UserId = t.UserId })
                .HasName("PK_ProposalLastAccess");

            // Deleting a proposal also deletes its last-access rows.
            builder.HasOne(t => t.Proposal)
                .WithMany(p => p.ProposalLastAccesses)
                .HasForeignKey(fk => fk.ProposalId)
                .HasConstraintName("FK_ProposalLastAccess_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            // Restrict blocks deleting a user while any of that user's access rows still exist;
            // those rows have to be removed first.
            builder.HasOne(t => t.User)
                .WithMany(u => u.ProposalLastAccesses)
                .HasForeignKey(fk => fk.UserId)
                .HasConstraintName("FK_ProposalLastAccess_User_UserId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.ToTable("ProposalLastAccess");
            builder.Property(t => t.ProposalId)
                .HasColumnName("ProposalId");

            builder.Property(t => t.UserId)
                .HasColumnName("UserId");

            builder.Property(t => t.LastAccessed)
                .AddTimestampColumn("LastAccessed", 255);
        }

        public virtual void Configure(EntityTypeBuilder<ProposalLastUpdateData> builder)
        {
            // The key is ProposalId alone, so each proposal keeps a single row that describes only
            // its most recent update.
            builder.HasKey(t => t.ProposalId)
                .HasName("PK_ProposalLastUpdate");

            builder.HasOne(t => t.Proposal)
                .WithMany(p => p.ProposalLastUpdates)
                .HasForeignKey(fk => fk.ProposalId)
                .HasConstraintName("FK_ProposalLastUpdate_Proposal_ProposalId")
                .OnDelete(DeleteBehavior.Cascade);

            // SetNull keeps the update row when its user is deleted but clears UserId, which is
            // why UserId is optional below; the required UserName still records who made the
            // change.
            builder.HasOne(t => t.User)
                .WithMany(u => u.ProposalLastUpdates)
                .HasForeignKey(fk => fk.UserId)
                .HasConstraintName("FK_ProposalLastUpdate_User_UserId")
                .OnDelete(DeleteBehavior.SetNull);

            builder.ToTable("ProposalLastUpdate");
            builder.Property(t => t.ProposalId)
                .HasColumnName("ProposalId");

            builder.Property(t => t.UserId)
                .HasColumnName("UserId")
                .IsRequired(false);

            builder.Property(t => t.UserName)
                .HasColumnName("UserName")
                .HasMaxLength(255)
                .IsRequired(true);

            builder.Property(t => t.LastUpdated )
                .AddTimestampColumn("LastUpdated", 255);
        }

        public virtual void Configure(EntityTypeBuilder<ProposalData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_Proposal");

            // This index applies only to rows with a Version. Two rows with Name "Bid" and Version
            // "1.0" clash, but "Bid"/"1.0" and "Bid"/"1.1" can coexist.
            builder.HasIndex(t => new {Name = t.Name, Version = t.Version})
                .HasName("IX_ProposalNameVersion").IsUnique().HasFilter("[Version] IS NOT NULL");

            // This index applies only to rows without a Version. One unversioned template and one
            // unversioned non-template can share a name, but two unversioned templates cannot.
            builder.HasIndex(t => new {Name = t.Name, IsTemplate = t.IsTemplate})
                .HasName("IX_ProposalNameIsTemplate").IsUnique().HasFilter("[Version] IS NULL");

            // Each one-to-one companion table holds the foreign key in its own ProposalDataId
            // property, so Proposal itself stores no keys for them.
            builder.HasOne(p => p.GeneralInfo)
                .WithOne(i => i.ProposalData)
                .HasForeignKey<ProposalGeneralInfoData>(fk => fk.ProposalDataId)
                .HasConstraintName("FK_ProposalGeneralInfo_Proposal_ProposalId");

            builder.HasOne(p => p.ExternalInfo)
                .WithOne(i => i.ProposalData)
                .HasForeignKey<ProposalIntegrationInfoData>(fk => fk.ProposalDataId)
                .HasConstraintName("FK_ProposalExternalInfo_Proposal_ProposalId");

            builder.HasOne(p => p.Notes)
                .WithOne(i => i.ProposalData)
                .HasForeignKey<ProposalNotesData>(fk => fk.ProposalDataId)
                .HasConstraintName("FK_ProposalNotes_Proposal_ProposalId");

            builder.HasOne(p => p.ProposalText)
                .WithOne(i => i.ProposalData)
                .HasForeignKey<ProposalTextData>(fk => fk.ProposalDataId)
                .HasConstraintName("FK_ProposalText_Proposal_ProposalId");

            builder.HasOne(p => p.TravelInfo)
                .WithOne(i => i.ProposalData)
                .HasForeignKey<ProposalTravelInfoData>(fk => fk.ProposalDataId)
                .HasConstraintName("FK_ProposalTravelInfo_Proposal_ProposalId");

            // Workflow points back through its ProposalId property, not ProposalDataId like the
            // other companions.
            builder.HasOne(p => p.Workflow)
                .WithOne(w => w.Proposal)
                .HasForeignKey<WorkflowData>(fk => fk.ProposalId)
                .HasConstraintName("FK_Workflow_Proposal_ProposalId");

            builder.ToTable("Proposal");
            builder.Property(t => t.Id)
                .HasColumnName("Id");

            builder.Property(t => t.Name)
                .AddNameColumn("Name", 40);

            builder.Property(t => t.Version)
                .HasColumnName("Version")
                .HasMaxLength(20);

            builder.Property(t => t.Description)
                .AddDescriptionColumn("Description", 255);

            builder.Property(t => t.Duration)
                .HasColumnName("Duration");

            builder.Property(t => t.StartDate)
                .HasColumnName("StartDate");

            builder.Property(t => t.EndDate)
                .HasColumnName("EndDate");

            builder.Property(t => t.DueDate)
                .HasColumnName("DueDate")
                .IsRequired(true);

            builder.Property(t => t.IsLocked)
                .HasColumnName("IsLocked")
                .IsRequired(true);

            // With a database default, EF Core leaves out a property still at its CLR default on
            // insert. For example, a proposal saved with FiscalStartMonth 0 is stored as 1, and
            // the same applies to the two defaults below.
            builder.Property(t => t.FiscalStartMonth).HasDefaultValue((byte)1);    
            builder.Property(t => t.FiscalYearDefinition).IsRequired(true);

            builder.Property(t => t.Timescale).HasDefaultValue((byte)4);
            builder.Property(t => t.DateType).HasDefaultValue((byte)3);
        }

        public virtual void Configure(EntityTypeBuilder<ProposalNotesData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_ProposalNotes");

            builder.ToTable("ProposalNotes");
            builder.Property(t => t.Id)
                .HasColumnName("Id");

            // The ProposalDataId property is stored in the ProposalId column, which is the foreign
            // key that Proposal's one-to-one mapping relies on.
            builder.Property(t => t.ProposalDataId)
                .HasColumnName("ProposalId");

            builder.Property(t => t.Notes)
                .HasColumnName("Notes");
        }

        public virtual void Configure(EntityTypeBuilder<ProposalTextData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_ProposalText");

            builder.ToTable("ProposalText");
            builder.Property(t => t.Id)
                .HasColumnName("Id");

            // This uses the same property-to-column pairing as ProposalNotes, so both companions
            // link to Proposal in the same way.
            builder.Property(t => t.ProposalDataId)
                .HasColumnName("ProposalId");

            builder.Property(t => t.Content)
                .HasColumnName("Content");
        }

        public virtual void Configure(EntityTypeBuilder<ProposalTravelInfoData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_ProposalTravelInfo");

            builder.ToTable("ProposalTravelInfo");
            builder.Property(t => t.Id)
                .HasColumnName("Id");

            builder.Property(t => t.ProposalDataId)
                .HasColumnName("ProposalId");

            // The travel fields only get column names here, so their types and nullability come
            // from EF Core's conventions for the property types.
            builder.Property(t => t.PeoplePerCar)
                .HasColumnName("PeoplePerCar");

            builder.Property(t => t.MiscQtyFormula)
                .HasColumnName("MiscQtyFormula");

            builder.Property(t => t.PerDiemSingleDayPercent)
                .HasColumnName("PerDiemSingleDayPercent");

            builder.Property(t => t.PerDiemFirstDayPercent)
                .HasColumnName("PerDiemFirstDayPercent");

            builder.Property(t => t.PerDiemLastDayPercent)
                .HasColumnName("PerDiemLastDayPercent");
        }
    }
}
