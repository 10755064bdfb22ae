/*
 * Models one base filter item of a CER table element as a child business object whose state lives
 * in the inherited data buffer. Each public property goes through a shared descriptor singleton
 * that reads or writes that buffer, and the nested Descriptor maps property ids to those
 * singletons, including indexed resource-field ids. The stored category decides which of the
 * resource, resource type or resource class values is meaningful. Setting the type or class
 * through their descriptors also switches the category. Two static validation rules check that a
 * resource-type item names a type and that no sibling in the parent collection has an equal key.
 */
using System;
using System.ComponentModel;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using DataBuffer = VALNOTEC.ProPricer.Model.Core.DataBuffers.CerTableElementDataBuffer.BaseFilterItem;
using DataContract = VALNOTEC.ProPricer.Data.Core.DTO.CerTableElementData.BaseFilterItem;


namespace VALNOTEC.ProPricer.Model
{
	/// <summary>	Represents a CER table base filter item. This class cannot be inherited.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	public sealed class CerTableElementBaseFilterItem : ChildEntity<CerTableElement, CerTableElementBaseFilterItemCollection, CerTableElementBaseFilterItem, DataContract, DataBuffer, BOEditContext<DataBuffer>>.BMObject
	{
		/// <summary>
		/// View over the resource-field filter values, created on first read of ResourceFields and
		/// null until then.
		/// </summary>
		private ResourceFieldsFilter resourceFields;


		/// <summary>
		/// Private, so code outside this class cannot construct items with new.
		/// </summary>
		private CerTableElementBaseFilterItem() { }


		/// <summary>
		/// Picks the title from the category: the enum text for a resource-type item, the result of
		/// GetNameOrDefault for a class item, and otherwise the resource filter value.
		/// </summary>
		protected override string GetComponentTitle()
		{
			var category = Category;

			if (category.IsType())
			{
				return EnumTextProvider.GetText<ResourceType>(ResourceType);
			}

			if (category.IsClass())
			{
				return ResourceClass.GetNameOrDefault();
			}

			var resource = Resource;

			// A filter that matches any resource has no single name, so its ToString text is used
			// instead.
			if (resource.IsAny)
			{
				return resource.ToString();
			}

			// Reached only when IsAny is false, so Value is read only when a specific resource is
			// held.
			return resource.Value.Name;
		}


		/// <summary>
		/// Copies the incoming contract into the buffer; the properties below read the buffer, not
		/// the contract.
		/// </summary>
		protected override void UpdateContent(DataContract source)
		{
			dataBuffer.UpdateContent(source);
		}


		/// <summary>
		/// Writes the buffer's state into the given contract, the reverse of UpdateContent.
		/// </summary>
		protected override void PushContent(ref DataContract target)
		{
			dataBuffer.PushContent(target);
		}


		/// <summary>
		/// Equality of two buffers is left entirely to the buffer's own DataEquals.
		/// </summary>
		protected override bool DataEquals(DataBuffer x, DataBuffer y)
		{
			return x.DataEquals(y);
		}

		#region Properties

		public ResourceGroupBaseFilterAction Action
		{
			get { return ActionProperty.GetDescriptor().GetValue(this); }
			set { ActionProperty.GetDescriptor().SetValue(this, value); }
		}


		/// <summary>	Gets or sets the type of the base filter item.
		/// 			If <see cref="Category"/> is <see cref="ResourceGroupBaseFilterItemType.Resource"/>, the value
		/// 			of the <see cref="Resource"/> property is significant, and the other Resource*
		/// 			properties should not be considered.
		/// 			If <see cref="Category"/> is set to <see cref="ResourceGroupBaseFilterItemType.ResourceType"/>,
		/// 			the value of the <see cref="ResourceType"/> property is significant,
		/// 			and the other Resource* properties should not be considered.
		/// 			If <see cref="Category"/> is set to <see cref="ResourceGroupBaseFilterItemType.ResourceClass"/>,
		/// 			the value of the <see cref="ResourceClass"/> property is significant,
		/// 			and the other Resource* properties should not be considered.
		/// </summary>
		public ResourceGroupBaseFilterItemType Category
		{
			get { return CategoryProperty.GetDescriptor().GetValue(this); }
			set { CategoryProperty.GetDescriptor().SetValue(this, value); }
		}


		/// <see cref="Category"/>
		public FilterValue<Resource> Resource
		{
			// Goes through the descriptor's filter-value accessors, so the result can stand for
			// any resource as well as for one specific resource.
			get { return ResourceProperty.GetDescriptor().GetFilterValue(this).Value; }
			// Unlike ResourceType and ResourceClass, setting this leaves Category unchanged,
			// because ResourceProperty.CoreSetValue writes only the resource.
			set { ResourceProperty.GetDescriptor().SetFilterValue(this, value); }
		}


		/// <see cref="Category"/>
		public ResourceType ResourceType
		{
			get { return ResourceTypeProperty.GetDescriptor().GetValue(this); }
			set { ResourceTypeProperty.GetDescriptor().SetValue(this, value); }
		}


		/// <see cref="Category"/>
		public ResourceClass ResourceClass
		{
			get { return ResourceClassProperty.GetDescriptor().GetValue(this); }
			set { ResourceClassProperty.GetDescriptor().SetValue(this, value); }
		}


		public ResourceFieldsFilter ResourceFields
		{
			get
			{
				ResourceFieldsFilter result;

				// The lazy creation runs inside the scope from OpenAccessibleScope, and later
				// reads return the same filter instance.
				using (OpenAccessibleScope())
				{
					result = resourceFields ?? (resourceFields = new ResourceFieldsFilter(this));
				}

				return result;
			}
		}

		#endregion

		#region Descriptor

		/// <summary>
		/// Resolves a property id to its descriptor: the five fixed properties are checked first,
		/// then the resource-field family, and any other id falls back to the base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			public Descriptor() { }


			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Action)
				{
					return ActionProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Category)
				{
					return CategoryProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Resource)
				{
					return ResourceProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ResourceClass)
				{
					return ResourceClassProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.ResourceType)
				{
					return ResourceTypeProperty.GetDescriptor();
				}

				IBOPropertyDescriptor descriptor;

				// Resource-field ids may carry an integer index, so they are matched by base id
				// rather than by equality with one id.
				if (ResourceFieldProperty.TryGetDescriptor(propertyId, out descriptor))
				{
					return descriptor;
				}

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Compositive properties

		/// <summary>
		/// Each descriptor below is a singleton with a private constructor, reached through
		/// GetDescriptor, that maps one property onto a field of the component's data buffer.
		/// </summary>
		public sealed class ActionProperty : BOEnumPropertyDescriptor<CerTableElementBaseFilterItem, ResourceGroupBaseFilterAction>
		{
			public static ActionProperty GetDescriptor() { return sharedDescriptor; }


			private ActionProperty()
				: base(PropertyIds.Action)
			{ }


			protected override BOPropertyValue<ResourceGroupBaseFilterAction> CoreGetValue(CerTableElementBaseFilterItem component)
			{
				return component.dataBuffer.Action;
			}


			protected override void CoreSetValue(CerTableElementBaseFilterItem component, BOPropertyValue<ResourceGroupBaseFilterAction> value)
			{
				component.dataBuffer.Action = value.Value;
			}


			private static readonly ActionProperty sharedDescriptor = new ActionProperty();
		}


		public sealed class CategoryProperty : BOEnumPropertyDescriptor<CerTableElementBaseFilterItem, ResourceGroupBaseFilterItemType>
		{
			public static CategoryProperty GetDescriptor() { return sharedDescriptor; }


			private CategoryProperty()
				: base(PropertyIds.Category)
			{ }


			protected override BOPropertyValue<ResourceGroupBaseFilterItemType> CoreGetValue(CerTableElementBaseFilterItem component)
			{
				// Category is stored in the buffer's Type field.
				return component.dataBuffer.Type;
			}


			protected override void CoreSetValue(CerTableElementBaseFilterItem component, BOPropertyValue<ResourceGroupBaseFilterItemType> value)
			{
				component.dataBuffer.Type = value.Value;
			}


			private static readonly CategoryProperty sharedDescriptor = new CategoryProperty();
		}


		public sealed class ResourceProperty : BOReferencePropertyDescriptor<CerTableElementBaseFilterItem, Resource>
		{
			public static ResourceProperty GetDescriptor() { return sharedDescriptor; }


			private ResourceProperty()
				: base(PropertyIds.Resource)
			{ }


			/// <summary>
			/// Marks the property as holding a filter value rather than a plain reference.
			/// </summary>
			protected override bool CoreIsFilterValueType() { return true; }


			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(false);
			}


			/// <summary>
			/// An item counts as having no resource unless its stored category is a resource one;
			/// the type and class descriptors apply the same test with IsType and IsClass.
			/// </summary>
			protected override bool CoreIsUndefined(CerTableElementBaseFilterItem component)
			{
				return !component.dataBuffer.Type.IsResource();
			}


			/// <summary>
			/// Returns true whatever the context.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}


			protected override BOPropertyValue<Resource> CoreGetValue(CerTableElementBaseFilterItem component)
			{
				// Wraps the buffer's filter value as a property value; CoreSetValue turns it back
				// with ToFilterValue.
				return BOPropertyValue.ToPropertyValue(component.dataBuffer.Resource);
			}


			protected override void CoreSetValue(CerTableElementBaseFilterItem component, BOPropertyValue<Resource> value)
			{
				component.dataBuffer.Resource = value.ToFilterValue();
			}


			private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();
		}


		public sealed class ResourceTypeProperty : BOEnumPropertyDescriptor<CerTableElementBaseFilterItem, ResourceType>
		{
			public static ResourceTypeProperty GetDescriptor() { return sharedDescriptor; }


			private ResourceTypeProperty()
				: base(PropertyIds.ResourceType)
			{ }


			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}


			protected override bool CoreIsUndefined(CerTableElementBaseFilterItem component)
			{
				return !component.dataBuffer.Type.IsType();
			}


			protected override BOPropertyValue<ResourceType> CoreGetValue(CerTableElementBaseFilterItem component)
			{
				return BOPropertyValue.ToPropertyValue(component.dataBuffer.ResourceType);
			}


			protected override void CoreSetValue(CerTableElementBaseFilterItem component, BOPropertyValue<ResourceType> value)
			{
				// Assigning a resource type also switches the category to ResourceType, so setting
				// this property alone makes the type the significant value.
				component.dataBuffer.Type = ResourceGroupBaseFilterItemType.ResourceType;
				component.dataBuffer.ResourceType = value.Value;
			}


			private static readonly ResourceTypeProperty sharedDescriptor = new ResourceTypeProperty();
		}


		public sealed class ResourceClassProperty : BOReferencePropertyDescriptor<CerTableElementBaseFilterItem, ResourceClass>
		{
			public static ResourceClassProperty GetDescriptor() { return sharedDescriptor; }


			private ResourceClassProperty()
				: base(PropertyIds.ResourceClass)
			{ }


			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}


			protected override bool CoreIsUndefined(CerTableElementBaseFilterItem component)
			{
				return !component.dataBuffer.Type.IsClass();
			}


			protected override BOPropertyValue<ResourceClass> CoreGetValue(CerTableElementBaseFilterItem component)
			{
				return component.dataBuffer.ResourceClass;
			}


			protected override void CoreSetValue(CerTableElementBaseFilterItem component, BOPropertyValue<ResourceClass> value)
			{
				// Assigning a class also switches the category to ResourceClass, so the class
				// becomes the significant value.
				component.dataBuffer.Type = ResourceGroupBaseFilterItemType.ResourceClass;
				component.dataBuffer.ResourceClass = value.Value;
			}


			private static readonly ResourceClassProperty sharedDescriptor = new ResourceClassProperty();
		}


		public sealed class ResourceFieldProperty : ResourceFieldValueFilterPropertyDescriptor<CerTableElementBaseFilterItem>
		{
			/// <summary>
			/// BaseId must stay declared above sharedDescriptor: static field initializers run in
			/// textual order, so swapping them would build the shared descriptor from an unset id.
			/// </summary>
			public static new readonly BOCorePropertyId BaseId = DefaultBaseId;
			static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);

			public static new ResourceFieldProperty GetDescriptor() { return sharedDescriptor; }

			/// <summary>
			/// Builds a new descriptor on each call, with the base id indexed by the given number;
			/// only the unindexed descriptor is cached.
			/// </summary>
			public static new ResourceFieldProperty GetDescriptor(int index) { return new ResourceFieldProperty(BaseId.Indexed(index)); }


			internal static new bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
			{
				if (propertyId.Base == BaseId)
				{
					// An id without an index resolves to the shared descriptor, an Int32 index
					// gets a fresh descriptor, and an index of any other type falls through to
					// false.
					if (!propertyId.HasIndex)
					{
						value = sharedDescriptor;
						return true;
					}
					else if (propertyId.HasIndexOfType<Int32>())
					{
						value = new ResourceFieldProperty(propertyId);
						return true;
					}
				}

				value = null;
				return false;
			}


			private ResourceFieldProperty(BOPropertyId id)
				: base(id)
			{ }


			/// <summary>
			/// Supplies the buffer's resource-fields store to the base descriptor logic.
			/// </summary>
			internal override ResourceFieldsFilterBuffer CoreGetValueBuffer(CerTableElementBaseFilterItem component)
			{
				return component.dataBuffer.ResourceFields;
			}
		}


		public sealed class ResourceFieldsFilter : ResourceFieldsFilter<CerTableElementBaseFilterItem>
		{
			internal ResourceFieldsFilter(CerTableElementBaseFilterItem parent)
				: base(parent)
			{ }

			/// <summary>
			/// Ties the filter view to this item's unindexed resource-field descriptor.
			/// </summary>
			protected override ResourceFieldValueFilterPropertyDescriptorBase<CerTableElementBaseFilterItem> GetFieldDescriptor()
			{
				return ResourceFieldProperty.GetDescriptor();
			}
		}

		#endregion

		#region Validation

		public sealed class ElementRequiredRule : BOValidationRule
		{
			internal ElementRequiredRule() { }


			/// <summary>
			/// Depends only on the category and resource type, the two values its check reads.
			/// </summary>
			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(
					PropertyIds.Category,
					PropertyIds.ResourceType);
			}


			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var item = (CerTableElementBaseFilterItem)component;

				// Fails only for a resource-type item whose type is empty, and then flags the
				// ResourceType property. For example, category ResourceType with no type set gives
				// the element-required error, while a resource or class item passes here whatever
				// its values.
				if (item.dataBuffer.Type == ResourceGroupBaseFilterItemType.ResourceType
					&& !item.dataBuffer.ResourceType.HasValue)
				{
					errorInfo.Message = BOExceptionMessage.ResourceGroupBaseFilterItem_ElementRequired;
					errorInfo.InvalidProperties.Add(PropertyIds.ResourceType, BOPropertyDescription.ResourceType);
					return false;
				}

				return true;
			}
		}


		public sealed class UniqueKeyRule : BOValidationRule
		{
			internal UniqueKeyRule() { }


			/// <summary>
			/// Depends on the category, each of the three resource values and the resource fields.
			/// </summary>
			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(
					PropertyIds.Category,
					PropertyIds.Resource,
					PropertyIds.ResourceType,
					PropertyIds.ResourceClass,
					PropertyIds.ResourceField);
			}


			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var item = (CerTableElementBaseFilterItem)component;

				// Compares against every other item in the parent collection. The ReferenceEquals
				// check skips the item itself, so an item matching only itself passes. The first
				// match ends the scan with an error.
				foreach (var candidate in item.ParentCollection.items)
				{
					if (!ReferenceEquals(candidate, item)
						&& candidate.dataBuffer.KeyDataEquals(item.dataBuffer))
					{
						errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.UniquenessViolated, new object[] { component.ComponentDescription });

						// The flagged property follows the category, so only the significant
						// resource value is reported; a category outside the three throws
						// InvalidOperationException.
						switch (item.Category)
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

							default:
								throw new InvalidOperationException();
						}

						// The resource fields are flagged along with the resource value in every
						// reported violation.
						errorInfo.InvalidProperties.Add(PropertyIds.ResourceField, BOPropertyDescription.ResourceField, item.ResourceFields);
						return false;
					}
				}

				return true;
			}
		}


		/// <summary>
		/// One shared pair of rule instances serves every item, with ElementRequiredRule first, and
		/// GetValidationRules returns this same array each time.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				new ElementRequiredRule(),
				new UniqueKeyRule()
			};


		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion
	}
}
