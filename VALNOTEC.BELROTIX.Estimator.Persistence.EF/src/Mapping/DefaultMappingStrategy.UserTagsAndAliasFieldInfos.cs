/*
 * Maps four persistence entities to their relational tables through EF Core fluent configuration:
 * a one-to-one record that makes a user taggable, a user-to-tag link table, and two alias-to-field
 * link tables. Each Configure overload sets a named key, named foreign-key constraints with
 * explicit delete behaviour, the table name and the column names. The overloads share no state and
 * need no call order, and being virtual, each can be overridden separately.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        #region IMappingStrategy Members

        public virtual void Configure(EntityTypeBuilder<UserTaggableData> builder)
        {
            builder.HasKey(t => t.Id)
                   .HasName("PK_UserTaggable");

            // The generic HasForeignKey tells EF that this side holds SourceId, so deleting a User
            // cascades to its UserTaggable row.
            builder.HasOne(t => t.User)
                   .WithOne(u => u.TaggableUser)
                   .HasForeignKey<UserTaggableData>(t => t.SourceId)
                   .HasConstraintName("FK_User_TaggableUser_SourceId")
                   .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("UserTaggable");

            builder.Property(t => t.Id)
                   .HasColumnName("Id");

            builder.Property(t => t.SourceId)
                   .HasColumnName("SourceId");
        }

        public virtual void Configure(EntityTypeBuilder<UserTagInfoData> builder)
        {
            // The composite key lets a given tag be attached to a taggable user only once, so
            // inserting the same TagId/TaggableUserId pair twice violates PK_UserTagInfo.
            builder.HasKey(t => new { t.TagId, t.TaggableUserId })
                   .HasName("PK_UserTagInfo");

            // Deleting a user cascades twice, through UserTaggable and then to these link rows.
            builder.HasOne(t => t.TaggableUser)
                   .WithMany(c => c.Tags)
                   .HasForeignKey(t => t.TaggableUserId)
                   .HasConstraintName("FK_TaggableUser_TagInfos_TaggableUserId")
                   .OnDelete(DeleteBehavior.Cascade);

            // Deleting a tag also cascades, so link rows vanish from either side without orphans.
            builder.HasOne(t => t.Tag)
                   .WithMany(c => c.UserTags)
                   .HasForeignKey(t => t.TagId)
                   .HasConstraintName("FK_Tag_UserTags_TagId")
                   .OnDelete(DeleteBehavior.Cascade);

            builder.ToTable("UserTagInfo");

            builder.Property(t => t.TagId)
                .HasColumnName("TagId");

            builder.Property(t => t.TaggableUserId)
                .HasColumnName("TaggableUserId");
        }

        public virtual void Configure(EntityTypeBuilder<AliasLocalResourceCustomFieldInfoData> builder)
        {
            // ResourceAliasId and LocalResourceCustomFieldId form the key, so an alias holds at
            // most one row per field definition; the chosen value is not part of the key.
            builder.HasKey(t => new { t.ResourceAliasId, t.LocalResourceCustomFieldId })
                .HasName("PK_AliasLocalResourceFieldInfo");

            builder.ToTable("AliasLocalResourceFieldInfo");

            builder.HasOne(t => t.ResourceAlias)
                .WithMany(a => a.LocalResourceCustomFields)
                .HasForeignKey(fk => fk.ResourceAliasId)
                .HasConstraintName("FK_AliasLocalResourceFieldInfo_ResourceAlias_ResourceAliasId")
                .OnDelete(DeleteBehavior.Cascade);

            // With Restrict, a field definition that any alias row still references cannot be
            // deleted; only deleting the alias cascades here.
            builder.HasOne(i => i.LocalResourceCustomField)
                .WithMany(t => t.AliasInfos)
                .HasForeignKey(fk => fk.LocalResourceCustomFieldId)
                .HasConstraintName("FK_AliasLocalResourceFieldInfo_LocalResourceCustomField_DefId")
                .OnDelete(DeleteBehavior.Restrict);

            // With Restrict, a field value that alias rows still reference cannot be deleted.
            builder.HasOne(i => i.LocalResourceCustomFieldValue)
               .WithMany(t => t.AliasInfos)
               .HasForeignKey(fk => fk.LocalResourceCustomFieldValueId)
               .HasConstraintName("FK_AliasLocalResourceFieldInfo_LocalResourceCustomFldVal_ValueId")
               .OnDelete(DeleteBehavior.Restrict);

            builder.Property(t => t.ResourceAliasId)
                .HasColumnName("ResourceAliasId")
                .IsRequired();

            // The property name differs from the stored column, which is DefinitionId.
            builder.Property(t => t.LocalResourceCustomFieldId)
                .HasColumnName("DefinitionId")
                .IsRequired();

            // IsRequired means every alias row must point at a value as well as a definition.
            builder.Property(t => t.LocalResourceCustomFieldValueId)
                .HasColumnName("ValueId")
                .IsRequired();


        }

        public virtual void Configure(EntityTypeBuilder<AliasResourceFieldInfoData> builder)
        {
            // This is the same pattern as the local-field table, keyed by alias and resource
            // field, one row per pair.
            builder.HasKey(t => new { t.ResourceAliasId, t.ResourceFieldId })
                .HasName("PK_AliasResourceFieldInfo");

            builder.HasOne(t => t.ResourceAlias)
                .WithMany(p => p.ResourceFields)
                .HasForeignKey(fk => fk.ResourceAliasId)
                .HasConstraintName("FK_AliasResourceFieldInfo_ResourceAlias_ResourceAliasId")
                .OnDelete(DeleteBehavior.Cascade);

            // The delete rules match the local-field mapping: the alias side cascades, while the
            // definition and value sides restrict.
            builder.HasOne(t => t.ResourceField)
                .WithMany(p => p.AliasResourceFields)
                .HasForeignKey(fk => fk.ResourceFieldId)
                .HasConstraintName("FK_AliasResourceFieldInfo_ResourceField_ResourceFieldId")
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasOne(t => t.ResourceFieldValue)
                .WithMany(p => p.AliasResourceFields)
                .HasForeignKey(fk => fk.ResourceFieldValueId)
                .HasConstraintName("FK_AliasResourceFieldInfo_ResourceFieldVal_ResourceFieldValueId")
                .OnDelete(DeleteBehavior.Restrict);


            builder.ToTable("AliasResourceFieldInfo");

            builder.Property(t => t.ResourceAliasId)
                .HasColumnName("ResourceAliasId")
                .IsRequired();

            // ResourceField's key is stored as DefinitionId, and its value as ValueId.
            builder.Property(t => t.ResourceFieldId)
                .HasColumnName("DefinitionId")
                .IsRequired();

            builder.Property(t => t.ResourceFieldValueId)
                .HasColumnName("ValueId")
                .IsRequired();


        }
        #endregion
    }
}
