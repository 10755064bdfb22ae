/*
 * Defines one filter item owned by a resource group assignment definition. Each item keeps its
 * state in the inherited dataBuffer. The public properties, the Descriptor lookup and the
 * validation rules all reach that buffer through shared property descriptors. Category selects
 * which of Resource, ResourceType or ResourceClass applies, and each of those descriptors reports
 * itself undefined when the category does not match it. Two lazily built field filters add
 * per-field conditions through indexed field descriptors. Validation requires a resource type when
 * the category is a type, and rejects an item whose key data equals that of another item in the
 * parent collection.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a item in the 'Filter by Assignment Field' category defined in <see cref="ResourceGroupAssignmentDefinition"/>.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    public sealed class ResourceGroupAssignmentBaseFilterItem : ChildEntity<IResourceGroupAssignmentDefinition, ResourceGroupAssignmentBaseFilterItemCollection, ResourceGroupAssignmentBaseFilterItem, ResourceGroupAssignmentDefinitionData.BaseFilterItem, ResourceGroupAssignmentDefinitionDataBuffer.BaseFilterItem, BOEditContext<ResourceGroupAssignmentDefinitionDataBuffer.BaseFilterItem>>.BMObject, ILibraryReferenceContainer
    {
        /// <summary>
        /// Null until ResourceFields is first read; the getter then creates the filter once and
        /// reuses the same instance afterwards.
        /// </summary>
        private ResourceFieldsFilter resourceFields;
        /// <summary>
        /// Lazily created and cached the same way as resourceFields, but by the
        /// ResourceAssignmentFields getter.
        /// </summary>
        private ResourceAssignmentFieldsFilter resourceAssignmentFields;

        #region Constructor

        /// <summary>
        /// Private, so code outside this class cannot create items with new.
        /// </summary>
        private ResourceGroupAssignmentBaseFilterItem() { } //avoid creation with new

		#endregion

		#region Overridden Methods

		/// <summary>
		/// Picks the title source from the category: the resource type text for a type, the
		/// resource class name or its default for a class, and the resource for anything else.
		/// </summary>
		protected override string GetComponentTitle()
        {
            var category = Category;

            if(category.IsType())
            {
                return ResourceType.GetText();
            }

            if(category.IsClass())
            {
                return ResourceClass.GetNameOrDefault();
            }

            // Reached for every category that is neither a type nor a class. Resource.Value is
            // read only when the filter value is not "any"; an "any" value is shown through its
            // ToString.
            var resource = Resource;
            return resource.IsAny ? resource.ToString() : resource.Value.Name;
        }

        #endregion

        #region IBOVersionable<ResourceGroupAssignmentDefinitionData.BaseFilterItem>

        /// <summary>
        /// Loads a stored record into the buffer; PushContent below does the reverse.
        /// </summary>
        protected sealed override void UpdateContent(ResourceGroupAssignmentDefinitionData.BaseFilterItem source)
        {
            dataBuffer.UpdateContent(source);
        }

        /// <summary>
        /// Writes the buffer state into the given record; the target reference itself is never
        /// reassigned here.
        /// </summary>
        protected sealed override void PushContent(ref ResourceGroupAssignmentDefinitionData.BaseFilterItem target)
        {
            dataBuffer.PushContent(target);
        }

        #endregion

        #region Other Data Methods

        /// <summary>
        /// Passes false as DataEquals' second argument, the same flag UniqueKeyRule passes to
        /// KeyDataEquals.
        /// </summary>
        protected sealed override bool DataEquals(ResourceGroupAssignmentDefinitionDataBuffer.BaseFilterItem x, ResourceGroupAssignmentDefinitionDataBuffer.BaseFilterItem y)
        {
            return x.DataEquals(y, false);
        }

        #endregion

        #region Validation Rules

        /// <summary>
        /// Returns the one static array held by Rules, shared by every item, so changing its
        /// contents would change validation for all items.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules()
        {
            return Rules.GetRules();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Like the properties below, this goes through a singleton descriptor from Properties
        /// instead of touching the buffer directly, so reads and writes pass through descriptor
        /// logic.
        /// </summary>
        public ResourceGroupBaseFilterAction Action
        {
            get { return Properties.ActionProperty.GetDescriptor().GetValue(this); }
            set { Properties.ActionProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Stored in the buffer as Type; the Resource, ResourceType and ResourceClass descriptors
        /// check it to decide whether they are undefined.
        /// </summary>
        public ResourceGroupBaseFilterItemType Category
        {
            get { return Properties.CategoryProperty.GetDescriptor().GetValue(this); }
            set { Properties.CategoryProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// The value is either "any" or one concrete Resource. The descriptor converts between the
        /// buffer's filter value and a property value in both directions.
        /// </summary>
        public FilterValue<Resource> Resource
        {
            get { return Properties.ResourceProperty.GetDescriptor().GetFilterValue(this).Value; }
            set { Properties.ResourceProperty.GetDescriptor().SetFilterValue(this, value); }
        }

        public ResourceType ResourceType
        {
            get { return Properties.ResourceTypeProperty.GetDescriptor().GetValue(this); }
            set { Properties.ResourceTypeProperty.GetDescriptor().SetValue(this, value); }
        }

        public ResourceClass ResourceClass
        {
            get { return Properties.ResourceClassProperty.GetDescriptor().GetValue(this); }
            set { Properties.ResourceClassProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets the filter if <see cref="Resource"/> is a <see cref="ResourceType"/>.
        /// </summary>
        public ResourceFieldsFilter ResourceFields
        {
            // The lookup runs inside OpenAccessibleScope; the first call creates the filter and
            // stores it in resourceFields, and later calls return that instance.
            get
            {
                using(OpenAccessibleScope())
                {
                    return resourceFields ?? (resourceFields = new ResourceFieldsFilter(this));
                }
            }
        }

        /// <summary>
        /// Gets the assignment filter if <see cref="Resource"/> is a <see cref="ResourceType"/>.
        /// </summary>
        public ResourceAssignmentFieldsFilter ResourceAssignmentFields
        {
            // Same lazy pattern as ResourceFields, backed by resourceAssignmentFields.
            get
            {
                using(OpenAccessibleScope())
                {
                    return resourceAssignmentFields ?? (resourceAssignmentFields = new ResourceAssignmentFieldsFilter(this));
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies a CerTableElementBaseFilterItem buffer straight into this item's buffer,
        /// bypassing the property setters.
        /// </summary>
        internal void UpdateContent(CerTableElementBaseFilterItem source)
        {
            dataBuffer.UpdateContent(source.DataBuffer);

            // Clears earlier rule results so they are checked again against the copied content.
            this.InvalidateRules();
        }

        #endregion

        #region ILibraryReferenceContainer

        /// <summary>
        /// Hands the resource, the resource class and the resource field filter to the resolver.
        /// </summary>
        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            // Unwraps the stored resource filter value, passing null as the fallback when no
            // concrete resource is stored.
            resolver.Resolve(dataBuffer.Resource.GetValueOrDefault().ToValue((Resource)null));
            resolver.Resolve(dataBuffer.ResourceClass);
            // Reading ResourceFields here creates the cached filter if it does not exist yet.
            resolver.Resolve(ResourceFields);
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Maps a property id to its descriptor: the five fixed ids first, then the indexed field
        /// ids, and anything else falls back to the base descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if(propertyId == PropertyIds.Action)
                {
                    return Properties.ActionProperty.GetDescriptor();
                }
                else if(propertyId == PropertyIds.Category)
                {
                    return Properties.CategoryProperty.GetDescriptor();
                }
                else if(propertyId == PropertyIds.Resource)
                {
                    return Properties.ResourceProperty.GetDescriptor();
                }
                else if(propertyId == PropertyIds.ResourceClass)
                {
                    return Properties.ResourceClassProperty.GetDescriptor();
                }
                else if(propertyId == PropertyIds.ResourceType)
                {
                    return Properties.ResourceTypeProperty.GetDescriptor();
                }

                // Resource field ids are tried before assignment field ids, and the first
                // descriptor whose BaseId matches the id's Base is returned.
                IBOPropertyDescriptor value;

                if(Properties.ResourceFieldProperty.TryGetDescriptor(propertyId, out value))
                {
                    return value;
                }
                else if(Properties.ResourceAssignmentFieldProperty.TryGetDescriptor(propertyId, out value))
                {
                    return value;
                }

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// Holds the validation rule singletons; being abstract with a private constructor means no
        /// instance can exist.
        /// </summary>
        public abstract class Rules
        {
            private Rules() { } //prevent instantiation

            /// <summary>
            /// Built once, when the class is first used. The element-required rule comes before the
            /// unique-key rule.
            /// </summary>
            private static readonly BOValidationRule[] rules =
            {
                new ElementRequiredRule(),
                new UniqueKeyRule()
            };

            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }

            public sealed class UniqueKeyRule : BOUniqueKeyRule
            {
                internal UniqueKeyRule() { }

                /// <summary>
                /// Lists the properties whose changes affect the key: category, each of the three
                /// references, and both field filters.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(PropertyIds.Category, PropertyIds.Resource, PropertyIds.ResourceType, PropertyIds.ResourceClass, PropertyIds.ResourceField, PropertyIds.PrpResourceField);
                }

                /// <summary>
                /// Scans the siblings in the parent collection and skips the item itself by
                /// reference. The first sibling with equal key data makes the item invalid and
                /// stops the scan. An item with no siblings always passes; checking all n items
                /// takes about n*n comparisons.
                /// </summary>
                internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var item = (ResourceGroupAssignmentBaseFilterItem)component;

                    foreach(var otherItem in item.ParentCollection.items)
                    {
                        if(!ReferenceEquals(otherItem, item) && otherItem.dataBuffer.KeyDataEquals(item.dataBuffer, false))
                        {
                            SetErrorInfo(component, ref errorInfo);

                            return false;
                        }
                    }

                    return true;
                }

                /// <summary>
                /// Marks as invalid the reference property that matches the category, followed by
                /// both field filters. Example: category ResourceClass marks ResourceClass,
                /// ResourceField and PrpResourceField.
                /// </summary>
                internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
                {
                    errorInfo.Message = errorMessage;

                    var item = (ResourceGroupAssignmentBaseFilterItem)component;

                    switch(item.Category)
                    {
                        case ResourceGroupBaseFilterItemType.Resource:
                            errorInfo.InvalidProperties.Add(PropertyIds.Resource, BOPropertyDescription.Resource, item.Resource);
                            break;
                        case ResourceGroupBaseFilterItemType.ResourceType:
                            errorInfo.InvalidProperties.Add(PropertyIds.ResourceType, BOPropertyDescription.ResourceType, item.ResourceType);
                            break;
                        case ResourceGroupBaseFilterItemType.ResourceClass:
                            errorInfo.InvalidProperties.Add(PropertyIds.ResourceClass, BOPropertyDescription.ResourceClass, item.ResourceClass);
                            break;
                        // Any category other than Resource, ResourceType or ResourceClass throws
                        // here, before the field filters are added.
                        default:
                            throw new InvalidOperationException();
                    }

                    errorInfo.InvalidProperties.Add(PropertyIds.ResourceField, BOPropertyDescription.ResourceField, item.ResourceFields);
                    errorInfo.InvalidProperties.Add(PropertyIds.PrpResourceField, BOPropertyDescription.PrpResourceField, item.ResourceAssignmentFields);
                }
            }

            /// <summary>
            /// Fails only when the category is ResourceType and the buffer holds no resource type.
            /// Every other category passes, whatever its reference holds.
            /// </summary>
            public sealed class ElementRequiredRule : BOValidationRule
            {
                internal ElementRequiredRule() { }

                /// <summary>
                /// Depends only on category and resource type, the two values the check reads.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(PropertyIds.Category, PropertyIds.ResourceType);
                }

                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var item = (ResourceGroupAssignmentBaseFilterItem)component;

                    if(item.dataBuffer.Type == ResourceGroupBaseFilterItemType.ResourceType && !item.dataBuffer.ResourceType.HasValue)
                    {
                        errorInfo.Message = BOExceptionMessage.ResourceGroupBaseFilterItem_ElementRequired;
                        errorInfo.InvalidProperties.Add(PropertyIds.ResourceType, BOPropertyDescription.ResourceType);

                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Each nested descriptor is a singleton reached through GetDescriptor and maps one buffer
        /// member. The two field descriptors also create a new instance for each indexed id.
        /// </summary>
        public new abstract class Properties : BusinessObject.Properties
        {
            protected Properties() { } //prevent instantiation

            /// <summary>
            /// Maps Action one to one to the buffer's Action; the setter stores value.Value.
            /// </summary>
            public sealed class ActionProperty : BOEnumPropertyDescriptor<ResourceGroupAssignmentBaseFilterItem, ResourceGroupBaseFilterAction>
            {
                private static readonly ActionProperty sharedDescriptor = new ActionProperty();

                public static ActionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ActionProperty()
                    : base(PropertyIds.Action) { }

                protected override BOPropertyValue<ResourceGroupBaseFilterAction> CoreGetValue(ResourceGroupAssignmentBaseFilterItem component)
                {
                    return component.dataBuffer.Action;
                }

                protected override void CoreSetValue(ResourceGroupAssignmentBaseFilterItem component, BOPropertyValue<ResourceGroupBaseFilterAction> value)
                {
                    component.dataBuffer.Action = value.Value;
                }
            }

            /// <summary>
            /// Maps Category to the buffer member named Type.
            /// </summary>
            public sealed class CategoryProperty : BOEnumPropertyDescriptor<ResourceGroupAssignmentBaseFilterItem, ResourceGroupBaseFilterItemType>
            {
                private static readonly CategoryProperty sharedDescriptor = new CategoryProperty();

                public static CategoryProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private CategoryProperty()
                    : base(PropertyIds.Category) { }

                protected override BOPropertyValue<ResourceGroupBaseFilterItemType> CoreGetValue(ResourceGroupAssignmentBaseFilterItem component)
                {
                    return component.dataBuffer.Type;
                }

                protected override void CoreSetValue(ResourceGroupAssignmentBaseFilterItem component, BOPropertyValue<ResourceGroupBaseFilterItemType> value)
                {
                    component.dataBuffer.Type = value.Value;
                }
            }

            /// <summary>
            /// Reference descriptor for Resource, flagged as a filter value type, so the stored
            /// value can be a concrete resource or "any".
            /// </summary>
            public sealed class ResourceProperty : BOReferencePropertyDescriptor<ResourceGroupAssignmentBaseFilterItem, Resource>
            {
                private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();

                public static ResourceProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ResourceProperty()
                    : base(PropertyIds.Resource) { }

                protected override bool CoreIsFilterValueType()
                {
                    return true;
                }

                /// <summary>
                /// Passes false to Dynamic, while the ResourceType and ResourceClass descriptors
                /// pass true. The per-item overload below checks the category.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }

                /// <summary>
                /// Undefined whenever the item's category is not a resource.
                /// </summary>
                protected override bool CoreIsUndefined(ResourceGroupAssignmentBaseFilterItem component)
                {
                    return !component.dataBuffer.Type.IsResource();
                }

                /// <summary>
                /// Marks the resource as required in every context.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                protected override BOPropertyValue<Resource> CoreGetValue(ResourceGroupAssignmentBaseFilterItem component)
                {
                    // Converts the buffer's filter value with ToPropertyValue; the setter below
                    // converts back with ToFilterValue.
                    return component.dataBuffer.Resource.ToPropertyValue();
                }

                protected override void CoreSetValue(ResourceGroupAssignmentBaseFilterItem component, BOPropertyValue<Resource> value)
                {
                    component.dataBuffer.Resource = value.ToFilterValue();
                }
            }

            /// <summary>
            /// The buffer holds an optional resource type, which ElementRequiredRule checks with
            /// HasValue. The getter converts it with ToPropertyValue.
            /// </summary>
            public sealed class ResourceTypeProperty : BOEnumPropertyDescriptor<ResourceGroupAssignmentBaseFilterItem, ResourceType>
            {
                private static readonly ResourceTypeProperty sharedDescriptor = new ResourceTypeProperty();

                public static ResourceTypeProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ResourceTypeProperty()
                    : base(PropertyIds.ResourceType) { }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(ResourceGroupAssignmentBaseFilterItem component)
                {
                    // Undefined whenever the item's category is not a type.
                    return !component.dataBuffer.Type.IsType();
                }

                protected override BOPropertyValue<ResourceType> CoreGetValue(ResourceGroupAssignmentBaseFilterItem component)
                {
                    return component.dataBuffer.ResourceType.ToPropertyValue();
                }

                protected override void CoreSetValue(ResourceGroupAssignmentBaseFilterItem component, BOPropertyValue<ResourceType> value)
                {
                    component.dataBuffer.ResourceType = value.Value;
                }
            }

            /// <summary>
            /// Reference descriptor for the resource class; the getter returns the buffer's
            /// ResourceClass directly.
            /// </summary>
            public sealed class ResourceClassProperty : BOReferencePropertyDescriptor<ResourceGroupAssignmentBaseFilterItem, ResourceClass>
            {
                private static readonly ResourceClassProperty sharedDescriptor = new ResourceClassProperty();

                public static ResourceClassProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ResourceClassProperty()
                    : base(PropertyIds.ResourceClass) { }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(ResourceGroupAssignmentBaseFilterItem component)
                {
                    // Undefined whenever the item's category is not a class.
                    return !component.dataBuffer.Type.IsClass();
                }

                protected override BOPropertyValue<ResourceClass> CoreGetValue(ResourceGroupAssignmentBaseFilterItem component)
                {
                    return component.dataBuffer.ResourceClass;
                }

                protected override void CoreSetValue(ResourceGroupAssignmentBaseFilterItem component, BOPropertyValue<ResourceClass> value)
                {
                    component.dataBuffer.ResourceClass = value.Value;
                }
            }

            /// <summary>
            /// Resource field condition descriptor. The unindexed BaseId uses one shared instance;
            /// each indexed id gets its own instance.
            /// </summary>
            public sealed class ResourceFieldProperty : ResourceFieldValueFilterPropertyDescriptor<ResourceGroupAssignmentBaseFilterItem>
            {
				public static readonly new BOCorePropertyId BaseId = ResourceFieldValueFilterPropertyDescriptor<ResourceGroupAssignmentBaseFilterItem>.DefaultBaseId;

                private static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);

				public static ResourceFieldProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Builds a new descriptor on every call; for example, GetDescriptor(2) gives one
                /// for BaseId indexed by 2, and nothing is cached.
                /// </summary>
                public static new ResourceFieldProperty GetDescriptor(int index)
                {
                    return new ResourceFieldProperty(BaseId.Indexed(index));
                }

                /// <summary>
                /// Without an index, a matching Base returns the shared instance; with an int index
                /// it builds a new one. Any other index type or a different Base yields false and a
                /// null value.
                /// </summary>
                internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                {
                    if(propertyId.Base == BaseId)
                    {
                        if(!propertyId.HasIndex)
                        {
                            value = sharedDescriptor;
                            return true;
                        }
                        else if(propertyId.HasIndexOfType<int>())
                        {
                            value = new ResourceFieldProperty(propertyId);
                            return true;
                        }
                    }

                    value = null;
                    return false;
                }

                private ResourceFieldProperty(BOPropertyId id)
                    : base(id) { }

                /// <summary>
                /// Points the inherited field-filter logic at the buffer's ResourceFields.
                /// </summary>
                internal override ResourceFieldsFilterBuffer CoreGetValueBuffer(ResourceGroupAssignmentBaseFilterItem component)
                {
                    return component.dataBuffer.ResourceFields;
                }
            }

            /// <summary>
            /// Works like ResourceFieldProperty, but uses the assignment field base id and buffer
            /// member.
            /// </summary>
            public sealed class ResourceAssignmentFieldProperty : PrpResourceFieldValueFilterPropertyDescriptor<ResourceGroupAssignmentBaseFilterItem>
            {
                public static readonly new BOCorePropertyId BaseId = PrpResourceFieldValueFilterPropertyDescriptor<ResourceGroupAssignmentBaseFilterItem>.DefaultBaseId;

                private static readonly ResourceAssignmentFieldProperty sharedDescriptor = new ResourceAssignmentFieldProperty(BaseId);

                public static ResourceAssignmentFieldProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                public static new ResourceAssignmentFieldProperty GetDescriptor(int index)
                {
                    return new ResourceAssignmentFieldProperty(BaseId.Indexed(index));
                }

                /// <summary>
                /// Same matching rules as ResourceFieldProperty.TryGetDescriptor, checked against
                /// this class's BaseId.
                /// </summary>
                internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                {
                    if(propertyId.Base == BaseId)
                    {
                        if(!propertyId.HasIndex)
                        {
                            value = sharedDescriptor;
                            return true;
                        }
                        else if(propertyId.HasIndexOfType<int>())
                        {
                            value = new ResourceAssignmentFieldProperty(propertyId);
                            return true;
                        }
                    }

                    value = null;
                    return false;
                }

                private ResourceAssignmentFieldProperty(BOPropertyId id)
                    : base(id) { }

                /// <summary>
                /// Returns the same buffer type as the resource field descriptor, backed by the
                /// buffer's ResourceAssignmentFields.
                /// </summary>
                internal override ResourceFieldsFilterBuffer CoreGetValueBuffer(ResourceGroupAssignmentBaseFilterItem component)
                {
                    return component.dataBuffer.ResourceAssignmentFields;
                }
            }
        }

        /// <summary>
        /// Filter wrapper whose field access goes through the shared unindexed
        /// ResourceFieldProperty descriptor.
        /// </summary>
        public sealed class ResourceFieldsFilter : ResourceFieldsFilter<ResourceGroupAssignmentBaseFilterItem>
        {
            internal ResourceFieldsFilter(ResourceGroupAssignmentBaseFilterItem parent)
                : base(parent) { }

            protected override ResourceFieldValueFilterPropertyDescriptorBase<ResourceGroupAssignmentBaseFilterItem> GetFieldDescriptor()
            {
                return Properties.ResourceFieldProperty.GetDescriptor();
            }
        }

        /// <summary>
        /// Filter wrapper whose field access goes through the shared unindexed
        /// ResourceAssignmentFieldProperty descriptor.
        /// </summary>
        public sealed class ResourceAssignmentFieldsFilter : PrpResourceFieldsFilter<ResourceGroupAssignmentBaseFilterItem>
        {
            internal ResourceAssignmentFieldsFilter(ResourceGroupAssignmentBaseFilterItem parent)
                : base(parent) { }

            protected override ResourceFieldValueFilterPropertyDescriptorBase<ResourceGroupAssignmentBaseFilterItem> GetFieldDescriptor()
            {
                return Properties.ResourceAssignmentFieldProperty.GetDescriptor();
            }
        }

        #endregion
    }
}
