/*
 * Sets up the Entity Framework Core mapping for access tags and for three kinds of taggable
 * component (PBS, proposal and task), each kind with its own join table linking components to
 * tags. Each Configure overload gets the EntityTypeBuilder for one entity and sets its table,
 * primary key name, column names and relationships with named constraints. The overloads share no
 * state, so their call order does not matter. Taggable components point back to their source
 * entity through a one-to-one SourceId key that cascades deletes from the source. Tag info rows
 * use a composite key of tag and component and cascade from both sides.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    using DataModel;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        /// <summary>
        /// Unlike the other entities, Name and Description go through AddNameColumn and
        /// AddDescriptionColumn, each given the column name and a length argument of 255, instead
        /// of a plain HasColumnName call.
        /// </summary>
        public virtual void Configure(EntityTypeBuilder<AccessTagData> builder)
        {
            // HasName fixes the primary key constraint name in the database schema, so schema
            // generated from this model gets this exact name.
            builder.HasKey(a => a.Id)
                .HasName("PK_AccessTag");
            builder.ToTable("AccessTag");
            builder.Property(a => a.Id)
                .HasColumnName("Id");
            builder.Property(a => a.Name)
                .AddNameColumn("Name", 255);
            builder.Property(a => a.Description)
                .AddDescriptionColumn("Description", 255);
        }
        public virtual void Configure(EntityTypeBuilder<PBSTaggableComponentData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_PBSTaggableComponent");
            // Restrict means deleting a container that still has rows pointing at it through
            // ContainerId fails instead of removing those rows; the proposal component link below
            // behaves the same way.
            builder.HasOne(t => t.Container)
                .WithMany(t => t.Contained)
                .HasForeignKey(t => t.ContainerId)
                .HasConstraintName("Fk_Container_Contained_ContainerId")
                .OnDelete(DeleteBehavior.Restrict);
            builder.HasOne(t => t.ProposalComponent)
                .WithMany(p => p.PBSTaggables)
                .HasForeignKey(t => t.ProposalComponentId)
                .HasConstraintName("FK_Proposal_PBSTaggable_ProposalId")
                .OnDelete(DeleteBehavior.Restrict);
            // The generic argument on HasForeignKey is needed in a one-to-one relationship so EF
            // Core knows this entity is the dependent side holding SourceId. Deleting the PBS row
            // cascades to delete its taggable component.
            builder.HasOne(t => t.PBS)
                .WithOne(p => p.PBSTaggableComponent)
                .HasForeignKey<PBSTaggableComponentData>(t => t.SourceId)
                .HasConstraintName("FK_PBS_PBSTaggableComponent_SourceId")
                .OnDelete(DeleteBehavior.Cascade);
            builder.ToTable("PBSTaggableComponent");
            builder.Property(t => t.Id)
                .HasColumnName("Id");
            builder.Property(t => t.SourceId)
                .HasColumnName("SourceId");
            builder.Property(t => t.ContainerId)
                .HasColumnName("ContainerId");
            builder.Property(t => t.ProposalComponentId)
                .HasColumnName("ProposalComponentId");
        }
        public virtual void Configure(EntityTypeBuilder<PBSTagInfoData> builder)
        {
            // The composite key lets a given tag be linked to a given component only once, so
            // saving a duplicate pair breaks the key.
            builder.HasKey(t => new { t.TagId, t.ComponentId })
                .HasName("PK_PBSTagInfo");
            // Both links cascade, so deleting either the component or the access tag removes the
            // matching link rows.
            builder.HasOne(t => t.Component)
                .WithMany(c => c.Tags)
                .HasForeignKey(t => t.ComponentId)
                .HasConstraintName("FK_Component_PBSTagInfos_ComponentId")
                .OnDelete(DeleteBehavior.Cascade);
            builder.HasOne(t => t.Tag)
                .WithMany(c => c.PBSTags)
                .HasForeignKey(t => t.TagId)
                .HasConstraintName("FK_Tag_PBSTagInfos_TagId")
                .OnDelete(DeleteBehavior.Cascade);
            builder.ToTable("PBSTagInfo");
            builder.Property(t => t.TagId)
                .HasColumnName("TagId");
            // The ComponentId property is stored in a column named PBSComponentId, so SQL written
            // against this table must use the column name, not the property name.
            builder.Property(t => t.ComponentId)
                .HasColumnName("PBSComponentId");
        }
        public virtual void Configure(EntityTypeBuilder<ProposalTaggableComponentData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_ProposalTaggableComponent");
            // A proposal taggable component has only its source link, with no container or
            // proposal component relationship. Deleting the proposal removes it through the
            // cascade.
            builder.HasOne(t => t.Proposal)
                .WithOne(p => p.ProposalTaggableComponent)
                .HasForeignKey<ProposalTaggableComponentData>(t => t.SourceId)
                .HasConstraintName("FK_Source_ProposalTaggableComponent_SourceId")
                .OnDelete(DeleteBehavior.Cascade);
            builder.ToTable("ProposalTaggableComponent");
            builder.Property(t => t.Id)
                .HasColumnName("Id");
            builder.Property(t => t.SourceId)
                .HasColumnName("SourceId");
        }
        public virtual void Configure(EntityTypeBuilder<ProposalTagInfoData> builder)
        {
            // The same composite key and double cascade as the PBS tag info apply here, linking
            // tags to proposal taggable components.
            builder.HasKey(t => new { t.TagId, t.ComponentId })
                .HasName("PK_ProposalTagInfo");
            builder.HasOne(t => t.Component)
                .WithMany(c => c.Tags)
                .HasForeignKey(t => t.ComponentId)
                .HasConstraintName("FK_Component_ProposalTagInfos_ComponentId")
                .OnDelete(DeleteBehavior.Cascade);
            builder.HasOne(t => t.Tag)
                .WithMany(c => c.ProposalTags)
                .HasForeignKey(t => t.TagId)
                .HasConstraintName("FK_Tag_ProposalTagInfos_TagId")
                .OnDelete(DeleteBehavior.Cascade);
            builder.ToTable("ProposalTagInfo");
            builder.Property(t => t.TagId)
                .HasColumnName("TagId");
            builder.Property(t => t.ComponentId)
                .HasColumnName("ProposalComponentId");
        }
        public virtual void Configure(EntityTypeBuilder<TaskTaggableComponentData> builder)
        {
            builder.HasKey(t => t.Id)
                .HasName("PK_TaskTaggableComponent");
            // Mirrors the PBS component: container and proposal component links are restricted,
            // and only the source task link cascades.
            builder.HasOne(t => t.Container)
                .WithMany(t => t.TaskTaggables)
                .HasForeignKey(t => t.ContainerId)
                .HasConstraintName("Fk_Container_TaskTaggables_ContainerId")
                .OnDelete(DeleteBehavior.Restrict);
            builder.HasOne(t => t.ProposalComponent)
                .WithMany(p => p.TaskTaggables)
                .HasForeignKey(t => t.ProposalComponentId)
                .HasConstraintName("FK_Proposal_TaskTaggable_ProposalId")
                .OnDelete(DeleteBehavior.Restrict);
            builder.HasOne(t => t.Task)
                .WithOne(p => p.TaskTaggableComponent)
                .HasForeignKey<TaskTaggableComponentData>(t => t.SourceId)
                .HasConstraintName("FK_Task_TaskTaggableComponent_SourceId")
                .OnDelete(DeleteBehavior.Cascade);
            builder.ToTable("TaskTaggableComponent");
            builder.Property(t => t.Id)
                .HasColumnName("Id");
            builder.Property(t => t.SourceId)
                .HasColumnName("SourceId");
            builder.Property(t => t.ContainerId)
                .HasColumnName("ContainerId");
            builder.Property(t => t.ProposalComponentId)
                .HasColumnName("ProposalComponentId");
        }
        public virtual void Configure(EntityTypeBuilder<TaskTagInfoData> builder)
        {
            // Composite key on tag and component, with cascade from both sides, as in the other
            // two tag info mappings.
            builder.HasKey(t => new { t.TagId, t.ComponentId })
                .HasName("PK_TaskTagInfo");
            builder.HasOne(t => t.Component)
                .WithMany(c => c.Tags)
                .HasForeignKey(t => t.ComponentId)
                .HasConstraintName("FK_Component_TaskTagInfos_ComponentId")
                .OnDelete(DeleteBehavior.Cascade);
            builder.HasOne(t => t.Tag)
                .WithMany(c => c.TaskTags)
                .HasForeignKey(t => t.TagId)
                .HasConstraintName("FK_Tag_TaskTagInfos_TagId")
                .OnDelete(DeleteBehavior.Cascade);
            builder.ToTable("TaskTagInfo");
            builder.Property(t => t.TagId)
                .HasColumnName("TagId");
            // ComponentId is stored in a column named TaskComponentId, following the same prefix
            // pattern as the other two tag info tables.
            builder.Property(t => t.ComponentId)
                .HasColumnName("TaskComponentId");
        }
    }
}
