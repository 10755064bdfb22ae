/*
 * Configures Entity Framework Core mappings for travel rate table expense rows, company and
 * report-default records, task custom field definitions and their list values, and task attachment
 * and content records. Each overload receives the EntityTypeBuilder for one entity type and sets
 * its key, relationships, table name and column names; the shown overloads read no shared state,
 * so their call order does not matter. Rows owned by a rate table element, proposal, custom field
 * definition or task are deleted along with their parent. References to destinations, rate tables,
 * expense definitions and resources are restricted instead, so those rows cannot be deleted while
 * an expense row still points at them.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NodaTime;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        public virtual void Configure (EntityTypeBuilder<TravelRateTableElementExpenseData> builder)
        {
            // With this three-part key, a given destination and rate table pair holds at most one
            // expense row per expense definition.
            builder.HasKey (t => new { t.DestinationId, t.TravelRateTableId, t.TravelExpenseDefinitionId }).HasName ("PK_TravelRateTableElementExpense");

            // Two of the key columns also form the composite foreign key to the element. Deleting
            // the element with DestinationId 5 and TravelRateTableId 9 therefore cascades to every
            // expense row that carries that pair.
            builder.HasOne (t => t.TravelRateTableElement).WithMany (p => p.Expenses).HasForeignKey (fk => new { fk.DestinationId, fk.TravelRateTableId }).HasPrincipalKey (t => new { t.DestinationId, t.TravelRateTableId }).HasConstraintName ("FK_TravelExpenseTableElement_TravelRateTableElement_DestinationId").OnDelete (DeleteBehavior.Cascade);

            // The same DestinationId column also carries a direct restrict relationship to
            // Destination. A destination cannot be deleted while expense rows still reference it,
            // unless something such as the element cascade removes those rows first.
            builder.HasOne (t => t.Destination).WithMany (p => p.TravelElementExpenses).HasForeignKey (fk => fk.DestinationId).HasConstraintName ("FK_TravelExpenseTableElement_Destination_DestinationId").OnDelete (DeleteBehavior.Restrict);

            // TravelRateTableId is reused in the same way for a restrict relationship straight to
            // the rate table.
            builder.HasOne (t => t.TravelRateTable).WithMany (p => p.ElementExpenses).HasForeignKey (fk => fk.TravelRateTableId).HasConstraintName ("FK_TravelRateTableElementExp_TravelRateTable_TravelRateTableId").OnDelete (DeleteBehavior.Restrict);

            builder.HasOne (t => t.TravelExpenseDefinition).WithMany (p => p.TravelElementExpenses).HasForeignKey (fk => fk.TravelExpenseDefinitionId).HasConstraintName ("FK_TravelRateTableElementExp_TravelExpDef_TravelExpDefId").OnDelete (DeleteBehavior.Restrict);

            // ResourceId is not part of the key, so several expense rows may reference the same
            // resource.
            builder.HasOne (t => t.Resource).WithMany (p => p.TravelElementExpenses).HasForeignKey (fk => fk.ResourceId).HasConstraintName ("FK_TravelExpenseTableElement_Resource_ResourceId").OnDelete (DeleteBehavior.Restrict);

            builder.ToTable ("TravelRateTableElementExpense");
            builder.Property (t => t.DestinationId).HasColumnName ("DestinationId");
            builder.Property (t => t.TravelRateTableId).HasColumnName ("TravelRateTableId");
            builder.Property (t => t.TravelExpenseDefinitionId).HasColumnName ("TravelExpenseDefinitionId");
            builder.Property (t => t.ResourceId).HasColumnName ("ResourceId");
            // The property names carry a Default prefix that the column names drop, so queries
            // written in raw SQL must use Rate, IsRateOverride and so on.
            builder.Property (t => t.DefaultRate).HasColumnName ("Rate");
            builder.Property (t => t.IsDefaultRateOverride).HasColumnName ("IsRateOverride");
            // The second and third rates may be null, but their override flags are required and
            // always need a value.
            builder.Property (t => t.DefaultRate2).HasColumnName ("Rate2").IsRequired (false);
            builder.Property (t => t.IsDefaultRate2Override).HasColumnName ("IsRate2Override").IsRequired (true);
            builder.Property (t => t.DefaultRate3).HasColumnName ("Rate3").IsRequired (false);
            builder.Property (t => t.IsDefaultRate3Override).HasColumnName ("IsRate3Override").IsRequired (true);
        }

        public virtual void Configure (EntityTypeBuilder<CompanyData> builder)
        {
            builder.HasKey (t => t.Id);
            // No column options are given here, so CompanyName uses EF's conventional column name
            // and type.
            builder.Property (t => t.CompanyName);
            builder.ToTable ("CompanyData");
        }

        public virtual void Configure (EntityTypeBuilder<ReportDefaultsData> builder)
        {
            builder.HasKey (t => t.Id);
            builder.Property (t => t.Settings);
            builder.ToTable ("ReportDefaults");
        }

        public virtual void Configure (EntityTypeBuilder<TaskCustomFieldDefinitionListValueData> builder)
        {
            builder.HasKey (t => t.Id).HasName ("PK_TaskCustomFieldDefinitionListValue");

            builder.HasOne (t => t.TaskCustomFieldDefinitionData).WithMany (d => d.ListValues).HasConstraintName ("FK_TaskCustomFldDefLVal_TaskCustomFldDef_TaskCustomFldDefLValId").HasForeignKey (fk => fk.TaskCustomFieldDefinitionDataId).OnDelete (DeleteBehavior.Cascade);

            builder.ToTable ("TaskCustomFieldDefinitionListValue");
            // The database never generates this Id, so the caller must assign a unique value
            // before saving.
            builder.Property (t => t.Id).HasColumnName ("Id").ValueGeneratedNever ();
            builder.Property (t => t.TaskCustomFieldDefinitionDataId).HasColumnName ("TaskCustomFieldDefinitionId");
            builder.Property (t => t.Name).AddNameColumn ("Name", 255);
            builder.Property (t => t.Description).AddDescriptionColumn ("Description", 255);
        }

        public virtual void Configure (EntityTypeBuilder<TaskCustomFieldDefinitionData> builder)
        {
            builder.HasKey (t => t.Id).HasName ("PK_TaskCustomFieldDefinition");

            builder.HasOne (t => t.ProposalData).WithMany (p => p.TaskCustomFieldDefinitions).HasConstraintName ("FK_TaskCustomFieldDefinition_Proposal_ProposalId").HasForeignKey (fk => fk.ProposalDataId).OnDelete (DeleteBehavior.Cascade);

            builder.ToTable ("TaskCustomFieldDefinition");
            // Unlike list values, this Id keeps EF's conventional value generation.
            builder.Property (t => t.Id).HasColumnName ("Id");
            builder.Property (t => t.ProposalDataId).HasColumnName ("ProposalId");
            builder.Property (t => t.Name).AddNameColumn ("Name", 255);
            builder.Property (t => t.DataType).HasColumnName ("DataType");
            builder.Property (t => t.SortOrder).HasColumnName ("SortOrder");
            builder.Property (t => t.Position).HasColumnName ("Position");
            builder.Property (t => t.Required).HasColumnName ("Required");
        }

        public virtual void Configure (EntityTypeBuilder<TaskAttachmentContentData> builder)
        {
            builder.HasKey (t => t.Id).HasName ("PK_TaskAttachmentContent");

            // Deleting a task removes its attachment rows through this cascade.
            builder.HasOne (t => t.TaskData).WithMany (a => a.Attachments).HasConstraintName ("FK_Task_TaskAttachment_TaskId").HasForeignKey (fk => fk.TaskDataId).OnDelete (DeleteBehavior.Cascade);

            builder.ToTable ("TaskAttachmentContent");
            builder.Property (t => t.Id).HasColumnName ("Id");
            builder.Property (t => t.TaskDataId).HasColumnName ("TaskId");
            builder.Property (t => t.Type).HasColumnName ("Type");
            // The file name column is given a length of 32767, far wider than the 255 used for
            // names.
            builder.Property (t => t.FileName).AddFileNameColumn ("FileName", 32767);
            builder.Property (t => t.Size).HasColumnName ("Size");
            builder.Property (t => t.Content).HasColumnName ("Content");
        }

        public virtual void Configure (EntityTypeBuilder<TaskContentData> builder)
        {
            builder.HasKey (t => t.Id).HasName ("PK_TaskContent");

            // Task content follows the same cascade rule as attachments but stores no file name.
            builder.HasOne (t => t.TaskData).WithMany (b => b.ContentData).HasConstraintName ("FK_Content_Task_TaskId").HasForeignKey (fk => fk.TaskDataId).OnDelete (DeleteBehavior.Cascade);

            builder.ToTable ("TaskContent");
            builder.Property (t => t.Id).HasColumnName ("Id");
            builder.Property (t => t.TaskDataId).HasColumnName ("TaskId");
            builder.Property (t => t.Type).HasColumnName ("Type");
            builder.Property (t => t.Size).HasColumnName ("Size");
            builder.Property (t => t.Content).HasColumnName ("Content");
        }
    }
}
