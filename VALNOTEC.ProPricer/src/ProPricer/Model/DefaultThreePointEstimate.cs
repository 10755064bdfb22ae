/*
 * Models the default three-point estimate entries kept under ProposalDefaults, together with their
 * ordered collection. Each entry selects a category, which is a specific resource, a resource type
 * or a resource class, plus resource field filters. It stores optional best-case and worst-case
 * factors and comments. When an entry's factor is unset, the "actual" factor falls back to the
 * parent's TPEBestCaseFactor or TPEWorstCaseFactor. Every public property reads and writes the
 * entity's data buffer through a shared static descriptor, and the nested Descriptor maps property
 * ids to those descriptors. Two validation rules run over the buffer: uniqueness of the key among
 * siblings, and presence of a resource type when the category needs one.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

	/// <summary>
	/// Ordered collection of the entries; their order is significant, because Position and Priority
	/// on each entry are read from it.
	/// </summary>
	public sealed class DefaultThreePointEstimateCollection
		: BusinessEntity<ProposalDefaults, DefaultThreePointEstimateCollection, DefaultThreePointEstimate, DefaultThreePointEstimateData, DefaultThreePointEstimateDataBuffer, BOEditContext<DefaultThreePointEstimateDataBuffer>>.BMCollection
	{
		private DefaultThreePointEstimateCollection()
		{
		}


		/// <summary>
		/// Narrows the base Manager by a cast, so it relies on the base manager actually being a
		/// DefaultThreePointEstimateManager.
		/// </summary>
		internal new DefaultThreePointEstimateManager Manager
		{
			get { return (DefaultThreePointEstimateManager)base.Manager; }
		}


		/// <summary>
		/// Makes the base collection keep the order of its items, which UpdateCalculationOrder sets
		/// and each entry's index reflects.
		/// </summary>
		protected override bool KeepItemOrder()
		{
			return true;
		}


		/// <summary>
		/// Lets a caller reorder the entries by handing the base reordering a function that gives
		/// an Int32 for each entry.
		/// </summary>
		public void UpdateCalculationOrder(Func<DefaultThreePointEstimate, Int32> provider)
		{
			UpdateItemOrder(provider);
		}
	}
}

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(VALNOTEC.ProPricer.Model.Core.BOBaseModel.List))]
	[BMCollectionIsLockable(false)]
	public sealed class DefaultThreePointEstimate
		: BusinessEntity<ProposalDefaults, DefaultThreePointEstimateCollection, DefaultThreePointEstimate, DefaultThreePointEstimateData, DefaultThreePointEstimateDataBuffer, BOEditContext<DefaultThreePointEstimateDataBuffer>>.BMObject
	{
		private DefaultThreePointEstimate() { }


		/// <summary>
		/// Loads the entity's editable buffer from a data transfer object.
		/// </summary>
		protected sealed override void UpdateContent(DefaultThreePointEstimateData source)
		{
			dataBuffer.UpdateContent(source);
		}


		/// <summary>
		/// Copies the buffer back into a data transfer object, the reverse of UpdateContent.
		/// </summary>
		protected sealed override void PushContent(DefaultThreePointEstimateData target)
		{
			dataBuffer.PushContent(target);
		}


		/// <summary>
		/// Recomputes the dirty flags by comparing the current buffer with the edit context's
		/// original buffer, one data group at a time.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			// Master is flagged when either the key master data or the non-key data differs (see
			// MasterDataEquals).
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			// A difference in the resource field filters sets both ResourceFields and Detail
			// together, matching DataFlags, where TextResourceFields is mapped to Detail.
			editContext.SetModificationFlags(CoreDataFlags.ResourceFields | CoreDataFlags.Detail, !dataBuffer.ResourceFields.DataEquals(editContext.OriginalDataBuffer.ResourceFields));
		}


		/// <summary>
		/// Returns the one static rule array shared by every entity, so the rules must not keep
		/// per-entity state.
		/// </summary>
		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}


		/// <summary>
		/// Uses the entry's own best-case factor when one is set, else the parent's default; e.g.
		/// with BestCaseFactor null and a parent TPEBestCaseFactor of 0.8 the result is 0.8.
		/// </summary>
		private BOPropertyValue<Double> GetActualBestCaseFactor()
		{
			return dataBuffer.BestCaseFactor ?? Parent.TPEBestCaseFactor;
		}
		
		
		/// <summary>
		/// Same fallback for the worst-case factor: an explicit value such as 1.5 wins over the
		/// parent's TPEWorstCaseFactor, and null defers to it.
		/// </summary>
		private BOPropertyValue<Double> GetActualWorstCaseFactor()
		{
			return dataBuffer.WorstCaseFactor ?? Parent.TPEWorstCaseFactor;
		}


		public ThreePointEstimateFilterItemType Category
		{
			get { return CategoryProperty.GetDescriptor().GetValue(this); }
			set { CategoryProperty.GetDescriptor().SetValue(this, value); }
		}


		public FilterValue<Resource> Resource
		{
			get { return ResourceProperty.GetDescriptor().GetFilterValue(this).Value; }
			set { ResourceProperty.GetDescriptor().SetFilterValue(this, value); }
		}


		public ResourceType ResourceType
		{
			get { return ResourceTypeProperty.GetDescriptor().GetValue(this); }
			set { ResourceTypeProperty.GetDescriptor().SetValue(this, value); }
		}


		public ResourceClass ResourceClass
		{
			get { return ResourceClassProperty.GetDescriptor().GetValue(this); }
			set { ResourceClassProperty.GetDescriptor().SetValue(this, value); }
		}


		/// <summary>
		/// Creates the filter wrapper lazily on first access, inside an accessible scope, and then
		/// reuses it from the cached field below.
		/// </summary>
		public ResourceFieldsFilter ResourceFields
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return resourceFields ?? (resourceFields = new ResourceFieldsFilter(this));
				}
			}
		}

		private ResourceFieldsFilter resourceFields;


		public Double? BestCaseFactor
		{
			get { return BestCaseFactorProperty.GetDescriptor().GetNullableValue(this); }
			set { BestCaseFactorProperty.GetDescriptor().SetNullableValue(this, value); }
		}


		/// <summary>
		/// Goes through the descriptor's actual-value path, which ends in GetActualBestCaseFactor,
		/// so it yields the parent default when no own factor is set.
		/// </summary>
		public Double ActualBestCaseFactor
		{
			get { return BestCaseFactorProperty.GetDescriptor().GetActualPropertyValue(this).Value; }
		}


		public Double? WorstCaseFactor
		{
			get { return WorstCaseFactorProperty.GetDescriptor().GetNullableValue(this); }
			set { WorstCaseFactorProperty.GetDescriptor().SetNullableValue(this, value); }
		}


		public String BestCaseComment
		{
			get { return BestCaseCommentProperty.GetDescriptor().GetValue(this); }
			set { BestCaseCommentProperty.GetDescriptor().SetValue(this, value); }
		}


		public String WorstCaseComment
		{
			get { return WorstCaseCommentProperty.GetDescriptor().GetValue(this); }
			set { WorstCaseCommentProperty.GetDescriptor().SetValue(this, value); }
		}


		/// <summary>
		/// Counterpart of ActualBestCaseFactor, resolved through GetActualWorstCaseFactor.
		/// </summary>
		public Double ActualWorstCaseFactor
		{
			get { return WorstCaseFactorProperty.GetDescriptor().GetActualPropertyValue(this).Value; }
		}

		/// <summary>
		/// Zero-based index of the entry in its collection.
		/// </summary>
		public int Position => index;

		/// <summary>
		/// Position counted from the end: with 5 entries, index 0 gives priority 4 and index 4
		/// gives priority 0.
		/// </summary>
		public int Priority => parentCollection.CoreCount - index - 1;
		
		private static readonly BOValidationRule[] rules = new BOValidationRule[]
		{
			new UniqueKeyRule(),
			new ElementRequiredRule()
		};

		/// <summary>
		/// Master data counts as equal only when both the key part and the non-key part match.
		/// </summary>
		private static Boolean MasterDataEquals(DefaultThreePointEstimateDataBuffer x, DefaultThreePointEstimateDataBuffer y)
		{
			return x.KeyMasterDataEquals(y) && x.NonKeyDataEquals(y);
		}


		#region ----- Nested classes

		/// <summary>
		/// Flag constants for this entity: resource-field changes map to ResourceFields, text
		/// resource fields to Detail, and All combines Master, ResourceFields and Detail.
		/// </summary>
		new internal abstract class DataFlags
			: BusinessEntity.DataFlags
		{
			public new const CoreDataFlags ResourceFields = CoreDataFlags.ResourceFields;
			public new const CoreDataFlags TextResourceFields = CoreDataFlags.Detail;
			new internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.ResourceFields | CoreDataFlags.Detail;
		}


		/// <summary>
		/// Resolves a property id to this entity's descriptor by checking the fixed ids in turn.
		/// Resource field ids, including indexed ones, go through
		/// ResourceFieldProperty.TryGetDescriptor, and any other id is passed on to the base
		/// descriptor.
		/// </summary>
		private sealed class Descriptor
			: BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Category)
				{
					return CategoryProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.Resource)
				{
					return ResourceProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.ResourceType)
				{
					return ResourceTypeProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.ResourceClass)
				{
					return ResourceClassProperty.GetDescriptor();
				}
				if (ResourceFieldProperty.TryGetDescriptor(propertyId, out IBOPropertyDescriptor potentialDescriptor))
				{
					return potentialDescriptor;
				}
				if (propertyId == PropertyIds.BestCaseFactor)
				{
					return BestCaseFactorProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.WorstCaseFactor)
				{
					return WorstCaseFactorProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.BestCaseComment)
				{
					return BestCaseCommentProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.WorstCaseComment)
				{
					return WorstCaseCommentProperty.GetDescriptor();
				}
				return base.GetPropertyDescriptor(propertyId);
			}
		}

	
		/// <summary>
		/// Fails when another entry in the same collection has equal key data, meaning the
		/// category, the selected resource, type or class, and the resource fields.
		/// </summary>
		public sealed class UniqueKeyRule
			: BOValidationRule
		{
			internal UniqueKeyRule()
			{ }


			/// <summary>
			/// The rule is re-run when any property that forms the key changes.
			/// </summary>
			protected override Boolean CoreIsDependentOf(BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(PropertyIds.Category, PropertyIds.Resource, PropertyIds.ResourceType, PropertyIds.ResourceClass,
				                          PropertyIds.ResourceField);
			}

		
			/// <summary>
			/// Scans the sibling items linearly, skipping the entity itself by reference, and
			/// reports only the first duplicate it finds.
			/// </summary>
			internal override Boolean Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var entity = (DefaultThreePointEstimate)component;

				foreach (DefaultThreePointEstimate item in entity.ParentCollection.items)
				{
					if (!ReferenceEquals(item, entity) && item.dataBuffer.KeyDataEquals(entity.dataBuffer))
					{
						errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.UniquenessViolated, component.ComponentDescription);
						// Marks as invalid the one selector property that matches the category; a
						// category outside the three handled here throws InvalidOperationException
						// instead of producing an error.
						switch (entity.Category)
						{
							case ThreePointEstimateFilterItemType.Resource:
								errorInfo.InvalidProperties.Add<Resource>(PropertyIds.Resource, BOPropertyDescription.Resource, entity.Resource);
								break;
							case ThreePointEstimateFilterItemType.ResourceType:
								errorInfo.InvalidProperties.Add(PropertyIds.ResourceType, BOPropertyDescription.ResourceType, entity.ResourceType);
								break;
							case ThreePointEstimateFilterItemType.ResourceClass:
								errorInfo.InvalidProperties.Add(PropertyIds.ResourceClass, BOPropertyDescription.ResourceClass, entity.ResourceClass);
								break;
							default:
								throw new InvalidOperationException();
						}
						// The resource fields are part of the key, so they are always marked
						// invalid as well.
						errorInfo.InvalidProperties.Add(PropertyIds.ResourceField, BOPropertyDescription.ResourceField, entity.ResourceFields);
						return false;
					}
				}

				return true;
			}
		}


		/// <summary>
		/// Fails when the category is ResourceType but no resource type has been chosen.
		/// </summary>
		public sealed class ElementRequiredRule
			: BOValidationRule
		{
			internal ElementRequiredRule()
			{ }


			/// <summary>
			/// Re-evaluated only when the category or the resource type changes.
			/// </summary>
			protected override Boolean CoreIsDependentOf(BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(PropertyIds.Category, PropertyIds.ResourceType);
			}


			internal override Boolean Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var entity = (DefaultThreePointEstimate)component;

				// there should be always one non-nullable resource property selected
				if (entity.dataBuffer.Type == ThreePointEstimateFilterItemType.ResourceType && !entity.dataBuffer.ResourceType.HasValue)
				{
					errorInfo.Message = BOExceptionMessage.ThreePointEstimate_ElementRequired;
					errorInfo.InvalidProperties.Add(PropertyIds.ResourceType, BOPropertyDescription.ResourceType);
					return false;
				}

				return true;
			}
		}


		/// <summary>
		/// Shared descriptor for the category, which is stored as Type in the buffer.
		/// </summary>
		public sealed class CategoryProperty
			: BOEnumPropertyDescriptor<DefaultThreePointEstimate, ThreePointEstimateFilterItemType>
		{
			public static CategoryProperty GetDescriptor()
			{
				return sharedDescriptor;
			}


			private CategoryProperty()
				: base(PropertyIds.Category)
			{ }


			protected override BOPropertyValue<ThreePointEstimateFilterItemType> CoreGetValue(DefaultThreePointEstimate component)
			{
				return component.dataBuffer.Type;
			}


			protected override void CoreSetValue(DefaultThreePointEstimate component, BOPropertyValue<ThreePointEstimateFilterItemType> value)
			{
				component.dataBuffer.Type = value.Value;
			}


			private static readonly CategoryProperty sharedDescriptor = new CategoryProperty();
		}


		/// <summary>
		/// Shared descriptor for the specific resource, stored in the buffer as a filter value.
		/// </summary>
		public sealed class ResourceProperty
			: BOReferencePropertyDescriptor<DefaultThreePointEstimate, Resource>
		{
			public static ResourceProperty GetDescriptor()
			{
				return sharedDescriptor;
			}


			private ResourceProperty()
				: base(PropertyIds.Resource)
			{ }


			protected override Boolean CoreIsFilterValueType()
			{
				return true;
			}


			/// <summary>
			/// At context level it reports Dynamic(false), while the per-entity overload below
			/// reports the resource as undefined unless the category is a resource category.
			/// </summary>
			protected override BOPropertyAttribute<Boolean> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(false);
			}


			protected override Boolean CoreIsUndefined(DefaultThreePointEstimate component)
			{
				return !component.dataBuffer.Type.IsResource();
			}


			/// <summary>
			/// Marked as required, so an entry that has the Resource category must name a resource.
			/// </summary>
			protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
			{
				return true;
			}


			protected override BOPropertyValue<Resource> CoreGetValue(DefaultThreePointEstimate component)
			{
				return component.dataBuffer.Resource.ToPropertyValue();
			}


			protected override void CoreSetValue(DefaultThreePointEstimate component, BOPropertyValue<Resource> value)
			{
				// Converts the incoming property value into the buffer's filter value form.
				component.dataBuffer.Resource = value.ToFilterValue();
			}


			private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();
		}

	
		/// <summary>
		/// Shared descriptor for the resource type, undefined for an entity whose category is not a
		/// type category.
		/// </summary>
		public sealed class ResourceTypeProperty
			: BOEnumPropertyDescriptor<DefaultThreePointEstimate, ResourceType>
		{
			public static ResourceTypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}


			private ResourceTypeProperty()
				: base(PropertyIds.ResourceType)
			{ }


			protected override BOPropertyAttribute<Boolean> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}


			protected override Boolean CoreIsUndefined(DefaultThreePointEstimate component)
			{
				return !component.dataBuffer.Type.IsType();
			}


			protected override BOPropertyValue<ResourceType> CoreGetValue(DefaultThreePointEstimate component)
			{
				return component.dataBuffer.ResourceType.ToPropertyValue();
			}


			protected override void CoreSetValue(DefaultThreePointEstimate component, BOPropertyValue<ResourceType> value)
			{
				component.dataBuffer.ResourceType = value.Value;
			}


			private static readonly ResourceTypeProperty sharedDescriptor = new ResourceTypeProperty();
		}


		/// <summary>
		/// Shared descriptor for the resource class, undefined for an entity whose category is not
		/// a class category.
		/// </summary>
		public sealed class ResourceClassProperty
			: BOReferencePropertyDescriptor<DefaultThreePointEstimate, ResourceClass>
		{
			public static ResourceClassProperty GetDescriptor()
			{
				return sharedDescriptor;
			}


			private ResourceClassProperty()
				: base(PropertyIds.ResourceClass)
			{ }


			protected override BOPropertyAttribute<Boolean> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}


			protected override Boolean CoreIsUndefined(DefaultThreePointEstimate component)
			{
				return !component.dataBuffer.Type.IsClass();
			}


			protected override BOPropertyValue<ResourceClass> CoreGetValue(DefaultThreePointEstimate component)
			{
				return component.dataBuffer.ResourceClass;
			}


			protected override void CoreSetValue(DefaultThreePointEstimate component, BOPropertyValue<ResourceClass> value)
			{
				component.dataBuffer.ResourceClass = value.Value;
			}


			private static readonly ResourceClassProperty sharedDescriptor = new ResourceClassProperty();
		}

		
		/// <summary>
		/// Descriptor for the resource field filters. The unindexed base id uses one shared
		/// instance, and each integer-indexed id gets its own instance.
		/// </summary>
		public sealed class ResourceFieldProperty
			: ResourceFieldValueFilterPropertyDescriptor<DefaultThreePointEstimate>
		{
			public static ResourceFieldProperty GetDescriptor()
			{
				return sharedDescriptor;
			}


			public static ResourceFieldProperty GetDescriptor(int index)
			{
				// Builds a new descriptor on each call; indexed descriptors are not cached.
				return new ResourceFieldProperty(BaseId.Indexed(index));
			}


			/// <summary>
			/// Accepts the base id with no index, or with an index of type int; any other id
			/// returns false and sets value to null.
			/// </summary>
			internal static Boolean TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
			{
				if (propertyId.Base == BaseId)
				{
					if (!propertyId.HasIndex)
					{
						value = sharedDescriptor;
						return true;
					}
					else if (propertyId.HasIndexOfType<int>())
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
			{
			}


			internal override ResourceFieldsFilterBuffer CoreGetValueBuffer(DefaultThreePointEstimate component)
			{
				return component.dataBuffer.ResourceFields;
			}


			public static readonly BOCorePropertyId BaseId = DefaultBaseId;

			private static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);
		}

		
		/// <summary>
		/// Descriptor for the optional best-case factor, which supports an actual value that falls
		/// back to the parent's default.
		/// </summary>
		public sealed class BestCaseFactorProperty
			: BOFactorPropertyDescriptor<DefaultThreePointEstimate>
		{
			public static BestCaseFactorProperty GetDescriptor()
			{
				return sharedDescriptor;
			}


			private BestCaseFactorProperty()
				: base(PropertyIds.BestCaseFactor)
			{ }


			protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
			{
				return false;
			}


			protected override Boolean CoreSupportsActualValue()
			{
				return true;
			}


			protected override ValueRange<Double> CoreGetRange(IComponentContext context)
			{
				// The range runs from 0 to 1 with only the maximum flagged as included, so 1 is
				// allowed.
				return Range(0, 1, RangeBounds.IncludeMax);
			}


			protected override BOPropertyValue<Double> CoreGetValue(DefaultThreePointEstimate component)
			{
				return component.dataBuffer.BestCaseFactor.ToPropertyValue();
			}


			protected override BOPropertyValue<Double> CoreGetActualValue(DefaultThreePointEstimate component)
			{
				return component.GetActualBestCaseFactor();
			}


			protected override void CoreSetValue(DefaultThreePointEstimate component, BOPropertyValue<Double> value)
			{
				// Stores null when the value is cleared, which brings the parent default back into
				// effect for ActualBestCaseFactor.
				component.dataBuffer.BestCaseFactor = value.ToNullable();
			}


			private static readonly BestCaseFactorProperty sharedDescriptor = new BestCaseFactorProperty();
		}


		/// <summary>
		/// Descriptor for the optional worst-case factor, with the same fallback behaviour as the
		/// best-case factor.
		/// </summary>
		public sealed class WorstCaseFactorProperty
			: BOFactorPropertyDescriptor<DefaultThreePointEstimate>
		{
			public static WorstCaseFactorProperty GetDescriptor()
			{
				return sharedDescriptor;
			}


			private WorstCaseFactorProperty()
				: base(PropertyIds.WorstCaseFactor)
			{ }


			protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
			{
				return false;
			}


			protected override Boolean CoreSupportsActualValue()
			{
				return true;
			}


			protected override ValueRange<Double> CoreGetRange(IComponentContext context)
			{
				// Both bounds are included, so any value from 1 through 999 is in range.
				return Range(1, 999, RangeBounds.Inclusive);
			}
		

			protected override BOPropertyValue<Double> CoreGetValue(DefaultThreePointEstimate component)
			{
				return component.dataBuffer.WorstCaseFactor.ToPropertyValue();
			}


			protected override BOPropertyValue<Double> CoreGetActualValue(DefaultThreePointEstimate component)
			{
				return component.GetActualWorstCaseFactor();
			}


			protected override void CoreSetValue(DefaultThreePointEstimate component, BOPropertyValue<Double> value)
			{
				component.dataBuffer.WorstCaseFactor = value.ToNullable();
			}


			private static readonly WorstCaseFactorProperty sharedDescriptor = new WorstCaseFactorProperty();
		}

		
		/// <summary>
		/// Shared descriptors for the two free-text comments, which read and write the buffer
		/// strings directly.
		/// </summary>
		public sealed class BestCaseCommentProperty
			: BOCommentsPropertyDescriptor<DefaultThreePointEstimate>
		{
			public static BestCaseCommentProperty GetDescriptor()
			{
				return sharedDescriptor;
			}


			private BestCaseCommentProperty()
			{ }


			protected override BOPropertyValue<String> CoreGetValue(DefaultThreePointEstimate component)
			{
				return component.dataBuffer.BestCaseComment.ToPropertyValue();
			}


			protected override void CoreSetValue(DefaultThreePointEstimate component, BOPropertyValue<String> value)
			{
				component.dataBuffer.BestCaseComment = value.Value;
			}


			private static readonly BestCaseCommentProperty sharedDescriptor = new BestCaseCommentProperty();
		}


		public sealed class WorstCaseCommentProperty
			: BOCommentsPropertyDescriptor<DefaultThreePointEstimate>
		{
			public static WorstCaseCommentProperty GetDescriptor()
			{
				return sharedDescriptor;
			}


			private WorstCaseCommentProperty()
			{ }


			protected override BOPropertyValue<String> CoreGetValue(DefaultThreePointEstimate component)
			{
				return component.dataBuffer.WorstCaseComment.ToPropertyValue();
			}


			protected override void CoreSetValue(DefaultThreePointEstimate component, BOPropertyValue<String> value)
			{
				component.dataBuffer.WorstCaseComment = value.Value;
			}


			private static readonly WorstCaseCommentProperty sharedDescriptor = new WorstCaseCommentProperty();
		}


		/// <summary>
		/// Filter wrapper bound to one entity; it resolves its field values through the shared
		/// ResourceFieldProperty descriptor.
		/// </summary>
		public sealed class ResourceFieldsFilter
			: ResourceFieldsFilter<DefaultThreePointEstimate>
		{
			internal ResourceFieldsFilter(DefaultThreePointEstimate parent)
				: base(parent)
			{ }


			protected override ResourceFieldValueFilterPropertyDescriptorBase<DefaultThreePointEstimate> GetFieldDescriptor()
			{
				return ResourceFieldProperty.GetDescriptor();
			}
		}
		
		#endregion
	}
}
