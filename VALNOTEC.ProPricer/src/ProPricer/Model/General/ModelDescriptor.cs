/*
 * Holds per-entity model settings: partial-content, auto-load and locking support for the entity's
 * collection and objects, plus its supported and default data flags. CreateInstance builds the
 * concrete subclass named by an attribute on the entity type. It then overlays each setting for
 * which the entity type carries a matching attribute, and settings without one keep their field
 * initializer or subclass value.
 */
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    internal class ModelDescriptor
    {
        protected ModelDescriptor()
        { }

        internal static ModelDescriptor CreateInstance(System.Type entityType, CoreDataFlags supportedDataFlags)
        {
            // Falls back to BOBaseModel.Default when the entity has no BOBaseModelTypeAttribute.
            // Passing true lets Activator call a non-public parameterless constructor, such as the
            // protected one here.
            ModelDescriptor descriptor = (ModelDescriptor)System.Activator.CreateInstance(
                AttributeHelper.GetAttributeValue<BOBaseModelTypeAttribute, System.Type>(entityType).GetValueOrDefault(typeof(BOBaseModel.Default)), true);
            Optional<bool> collectionSupportsPartialContent = AttributeHelper.GetAttributeValue<BMCollectionSupportsPartialContentAttribute, bool>(entityType);
            if (collectionSupportsPartialContent.HasValue)
                descriptor.collectionSupportsPartialContent = collectionSupportsPartialContent.Value;
            Optional<bool> collectionIsAutoLoadable = AttributeHelper.GetAttributeValue<BMCollectionIsAutoLoadableAttribute, bool>(entityType);
            if (collectionIsAutoLoadable.HasValue)
                descriptor.collectionIsAutoLoadable = collectionIsAutoLoadable.Value;
            Optional<bool> collectionIsLockable = AttributeHelper.GetAttributeValue<BMCollectionIsLockableAttribute, bool>(entityType);
            if (collectionIsLockable.HasValue)
                descriptor.collectionIsLockable = collectionIsLockable.Value;
            Optional<bool> objectSupportsPartialContent = AttributeHelper.GetAttributeValue<BMObjectSupportsPartialContentAttribute, bool>(entityType);
            if (objectSupportsPartialContent.HasValue)
                descriptor.objectSupportsPartialContent = objectSupportsPartialContent.Value;
            Optional<bool> objectIsLockable = AttributeHelper.GetAttributeValue<BMObjectIsLockableAttribute, bool>(entityType);
            if (objectIsLockable.HasValue)
                descriptor.objectIsLockable = objectIsLockable.Value;
            // Supported flags come from the caller, and the current default is masked by them, so
            // an initial All becomes All masked to the supported flags. A
            // BMDefaultDataFlagsAttribute value then replaces the default exactly as given,
            // without that mask.
            descriptor.supportedDataFlags = supportedDataFlags;
            descriptor.defaultDataFlags &= descriptor.supportedDataFlags;
            Optional<CoreDataFlags> defaultDataFlags = AttributeHelper.GetAttributeValue<BMDefaultDataFlagsAttribute, CoreDataFlags>(entityType);
            if (defaultDataFlags.HasValue)
                descriptor.defaultDataFlags = defaultDataFlags.Value;
            return descriptor;
        }

        /// <summary>
        /// Protected so subclasses can set their own defaults in their constructors. Those
        /// constructors run before CreateInstance applies the attribute overrides, so an attribute
        /// on the entity type takes precedence.
        /// </summary>
        protected bool collectionSupportsPartialContent;
        protected bool collectionIsAutoLoadable = true;
        protected bool collectionIsLockable = true;
        protected bool objectSupportsPartialContent;
        protected bool objectIsLockable = true;
        protected CoreDataFlags defaultDataFlags = CoreDataFlags.All;
        /// <summary>
        /// Always overwritten by CreateInstance before the descriptor is returned.
        /// </summary>
        private CoreDataFlags supportedDataFlags = CoreDataFlags.Master;

        public bool CollectionSupportsPartialContent
        { get { return this.collectionSupportsPartialContent; } }
        public bool CollectionIsAutoLoadable
        { get { return this.collectionIsAutoLoadable; } }
        public bool CollectionIsLockable
        { get { return this.collectionIsLockable; } }
        public bool ObjectSupportsPartialContent
        { get { return this.objectSupportsPartialContent; } }
        public bool ObjectIsLockable
        { get { return this.objectIsLockable; } }
        public CoreDataFlags SupportedDataFlags
        { get { return this.supportedDataFlags; } }
        public CoreDataFlags DefaultDataFlags
        { get { return this.defaultDataFlags; } }
    }
}
