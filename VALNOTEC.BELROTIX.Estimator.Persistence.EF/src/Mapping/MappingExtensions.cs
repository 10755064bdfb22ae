/*
 * Extension methods on EF Core's PropertyBuilder that set a column name, a maximum length and,
 * where asked, the required flag in one call. The four named helpers only supply default names and
 * lengths and then forward to AddColumn, which does the work.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public static class MappingExtensions
    {
        /// <summary>
        /// Name and Timestamp columns default to 255 characters and are marked required.
        /// Description and FileName columns are left optional.
        /// </summary>
        public static PropertyBuilder<TProperty> AddNameColumn<TProperty>(this PropertyBuilder<TProperty> propertyBuilder, string name = "Name", int maxLength = 255)
        {
            return propertyBuilder
                .AddColumn(name, maxLength, true);
        }
        public static PropertyBuilder<TProperty> AddDescriptionColumn<TProperty>(this PropertyBuilder<TProperty> propertyBuilder, string name = "Description", int maxLength = 255)
        {
            return propertyBuilder
                .AddColumn(name, maxLength);
        }
        public static PropertyBuilder<TProperty> AddTimestampColumn<TProperty>(this PropertyBuilder<TProperty> propertyBuilder, string name = "Timestamp", int maxLength = 255)
        {
            return propertyBuilder
                .AddColumn(name, maxLength, true);
        }
        /// <summary>
        /// FileName gets the largest default limit, 32767, and, like Description, is not marked
        /// required.
        /// </summary>
        public static PropertyBuilder<TProperty> AddFileNameColumn<TProperty>(this PropertyBuilder<TProperty> propertyBuilder, string name = "FileName", int maxLength = 32767)
        {
            return propertyBuilder
                .AddColumn(name, maxLength);
        }
        public static PropertyBuilder<TProperty> AddColumn<TProperty>(this PropertyBuilder<TProperty> propertyBuilder, string name, int maxLength, bool required = false)
        {
            // EF Core's fluent calls change the builder they are called on and return it, so
            // column is the same builder that was passed in.
            PropertyBuilder<TProperty> column = propertyBuilder
                .HasColumnName(name)
                .HasMaxLength(maxLength);
            // When required is false, nothing is called here. The property keeps whatever
            // requiredness EF infers from its type or an earlier call set; it is never made
            // optional by this method.
            if(required)
            {
                column.IsRequired();
            }
            // Returning the builder allows chaining. For example, AddNameColumn() with no
            // arguments gives column "Name", max length 255, required.
            return column;
        }
    }
}
