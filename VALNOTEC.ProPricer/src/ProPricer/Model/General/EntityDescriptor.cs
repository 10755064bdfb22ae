/*
 * Uses reflection on an entity type to work out where that type sits in the model: its parent and
 * parent collection types, data-flags type, model descriptor, category and entity kind. Parent
 * links come from a declared Parent or ParentEntity property and are followed upward until
 * Library, Proposal or Workspace is reached. The constructor sets each read-only field once, and
 * the generic holder at the end caches one instance per entity type.
 */
using System;
using System.Reflection;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    internal sealed class EntityDescriptor
    {
        public readonly Type ObjectType;
        public readonly Type CollectionType;
        public readonly Type ParentType;
        public readonly Type DataFlagsType;
        public readonly ModelDescriptor EntityModel;
        public readonly ComponentCategory EntityCategory;
        public readonly EntityType EntityType;
        public readonly bool HasActualParentId;
        public readonly bool IsSingleton;
        public readonly bool IsOptionalParentContent;

        private static ComponentCategory GetCategory<TEntity>()
        { return GetCategory(typeof(TEntity)); }
        /// <summary>
        /// Climbs the parent chain one level per pass and takes the category of the first root type
        /// it meets; a chain that ends with no parent gives Undefined. For example, a type whose
        /// grandparent is Proposal returns Proposal on the second pass.
        /// </summary>
        internal static ComponentCategory GetCategory(Type entityType)
        {
            do
            {
                Type parentModelType = FindParentType(entityType);
                if (parentModelType == null)
                    break;
                if (parentModelType == typeof(Proposal))
                    return ComponentCategory.Proposal;
                if (parentModelType == typeof(Library))
                    return ComponentCategory.Library;
                if (parentModelType == typeof(Workspace))
                    return ComponentCategory.System;
                entityType = parentModelType;
            }
            while (true);
            return ComponentCategory.Undefined;
        }
        private static EntityType GetType<TEntity>()
        { return GetType(typeof(TEntity)); }
        /// <summary>
        /// Roots are RootEntity, a type whose effective parent is a root is TopEntity, and every
        /// other type is SubEntity.
        /// </summary>
        internal static EntityType GetType(Type entityType)
        {
            if (IsRootEntity(entityType))
                return EntityType.RootEntity;
            if (IsRootEntity(GetEffectiveParentType(entityType)))
                return EntityType.TopEntity;
            return EntityType.SubEntity;
        }

        internal EntityDescriptor(Type entityType)
        {
            ObjectType = entityType;
            CollectionType = GetParentCollectionType(entityType);
            ParentType = GetParentType(entityType);
            DataFlagsType = BusinessEntity.DataFlags.GetType(entityType);
            EntityModel = ModelDescriptor.CreateInstance(entityType, BusinessEntity.DataFlags.GetAll(DataFlagsType));
            EntityCategory = GetCategory(entityType);
            EntityType = GetType(entityType);
            IsSingleton = entityType.IsDefined(typeof(BMSingletonAttribute));
            // Reads EntityType and EntityCategory, so it must stay after them. This is false for
            // IParentContent types. Otherwise it is true for sub-entities, for entities outside
            // the System category and for Library, so a top entity directly under Workspace gets
            // false.
            HasActualParentId = !typeof(IParentContent).IsAssignableFrom(entityType) &&
                (EntityType == EntityType.SubEntity || EntityCategory != ComponentCategory.System || entityType == typeof(Library));
        }
        private static bool IsRootEntity(Type entityType)
        { return entityType == typeof(Library) || entityType == typeof(Proposal) || entityType == typeof(Workspace); }
        /// <summary>
        /// Interfaces expose the link as a public Parent property and classes as a non-public
        /// ParentEntity property. Only members declared on each type are checked, so the search
        /// walks BaseType; an interface's BaseType is null, so only the interface itself is
        /// inspected.
        /// </summary>
        private static Type FindParentType(Type entityType)
        {
            do
            {
                PropertyInfo parentProperty = entityType.IsInterface ?
                    entityType.GetProperty("Parent", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public) :
                    entityType.GetProperty("ParentEntity", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
                if (parentProperty != null)
                    return parentProperty.PropertyType;
                entityType = entityType.BaseType;
            }
            while (entityType != null);
            return null;
        }
        private static Type GetParentType(Type entityType)
        { return FindParentType(entityType); }
        /// <summary>
        /// Skips each parent marked BMRedirectParentAttribute, so GetType judges an entity by its
        /// first non-redirect parent.
        /// </summary>
        private static Type GetEffectiveParentType(Type entityType)
        {
            Type parentType = GetParentType(entityType);
            while (parentType.IsDefined(typeof(BMRedirectParentAttribute)))
                parentType = GetParentType(parentType);
            return parentType;
        }
        /// <summary>
        /// The nearest ParentCollection declaration in the hierarchy wins; a property typed as Null
        /// yields null.
        /// </summary>
        private static Type GetParentCollectionType(Type entityType)
        {
            do
            {
                PropertyInfo property = entityType.GetProperty("ParentCollection",
                    BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (property != null)
                    return property.PropertyType != typeof(Null) ? property.PropertyType : null;
                entityType = entityType.BaseType;
            }
            while (entityType != null);
            return null;
        }
    }
    /// <summary>
    /// The field is built when this closed generic type is first used, so each entity type gets one
    /// shared descriptor.
    /// </summary>
    internal static class EntityDescriptor<TEntity> where TEntity : BusinessEntity
    { public static readonly EntityDescriptor Descriptor = new EntityDescriptor(typeof(TEntity)); }
}
