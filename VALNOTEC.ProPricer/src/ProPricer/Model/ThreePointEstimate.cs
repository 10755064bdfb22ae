/*
 * Models one three-point estimate row inside a proposal: which assignments it applies to (task
 * selection, one of resource, resource type or resource class, and resource and assignment field
 * filters) and the best and worst case factors and comments that go with it. Every public property
 * reads and writes the shared data buffer through a singleton property descriptor, and the nested
 * Descriptor resolves property ids to those descriptors. Matches turns the stored criteria into a
 * cached tree of Filter predicates and tests an assignment against it, using a per-call
 * FilterContext that caches assignment lookups. OnChanged drops the cached tree, so the next
 * Matches rebuilds it from current data.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Defines a three point estimate within a proposal.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	public sealed class ThreePointEstimate : BusinessEntity<Proposal, ThreePointEstimateCollection, ThreePointEstimate, ThreePointEstimateData, ThreePointEstimateDataBuffer, BOEditContext<ThreePointEstimateDataBuffer>>.BMObject, ILibraryReferenceContainer
	{
		/// <summary>
		/// One array shared by every instance and returned as-is by GetValidationRules; it holds
		/// the uniqueness check across siblings and the check that a resource-type estimate names a
		/// type.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[]
		{
			new UniqueKeyRule(),
			new ElementRequiredRule()
		};

		/// <summary>
		/// Created on first read of ResourceFields and then reused for the life of the object.
		/// </summary>
		private ResourceFieldsFilter resourceFields;
		private ResourceAssignmentFieldsFilter resourceAssignmentFields;
		/// <summary>
		/// Cached predicate tree built by CreateFilter; null means not built yet, or that the
		/// buffer had no valid resource filter when it was last asked for.
		/// </summary>
		private Filter filter;

		private ThreePointEstimate()
		{ }

		#region IBusinessComponent Members

		/// <summary>
		/// Combines the base permissions with those granted for the three-point estimate security
		/// target, so both sources shape what this entity allows.
		/// </summary>
		protected override PermissionSet GetPermissionsCore()
		{
			return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_ThreePointEstimateInfo));
		}

		protected sealed override void UpdateContent(ThreePointEstimateData source)
		{
			dataBuffer.UpdateContent(source);
		}

		protected sealed override void PushContent(ThreePointEstimateData target)
		{
			dataBuffer.PushContent(target);
		}

		/// <summary>
		/// Sets three independent flag groups by comparing the working buffer with the original:
		/// master data, resource field filters (ResourceFields plus Detail), and assignment field
		/// filters (PrpResourceFields plus Detail1). Each group is raised or cleared on its own, so
		/// editing only a field filter leaves the master flag clear.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			editContext.SetModificationFlags(CoreDataFlags.ResourceFields | CoreDataFlags.Detail, !dataBuffer.ResourceFields.DataEquals(editContext.OriginalDataBuffer.ResourceFields));
			editContext.SetModificationFlags(CoreDataFlags.PrpResourceFields | CoreDataFlags.Detail1, !dataBuffer.ResourceAssignmentFields.DataEquals(editContext.OriginalDataBuffer.ResourceAssignmentFields));
		}

		/// <summary>
		/// Master data counts as equal only when both the key part and the non-key part match.
		/// </summary>
		private static bool MasterDataEquals(ThreePointEstimateDataBuffer x, ThreePointEstimateDataBuffer y)
		{
			return x.KeyMasterDataEquals(y) && x.NonKeyDataEquals(y);
		}

		/// <summary>
		/// Invalidates the cached filter before the base notification runs, so code reached from
		/// base.OnChanged that calls Matches rebuilds the filter from the new values instead of the
		/// old tree.
		/// </summary>
		protected override void OnChanged()
		{
			InvalidateFilter();
			base.OnChanged();
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion

		#region Flags Class
		/// <summary>
		/// Aliases for the core flags. The text flags reuse Detail and Detail1, which
		/// UpdateModificationFlags raises together with the matching field flag.
		/// </summary>
		internal abstract class DataFlags : BusinessEntity.DataFlags
		{
			public const CoreDataFlags ResourceFields = CoreDataFlags.ResourceFields;
			public const CoreDataFlags PrpResourceFields = CoreDataFlags.PrpResourceFields;
			public const CoreDataFlags TextResourceFields = CoreDataFlags.Detail;
			public const CoreDataFlags TextPrpResourceFields = CoreDataFlags.Detail1;

			/// <summary>
			/// The union of the five flags that UpdateModificationFlags can set.
			/// </summary>
			internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.ResourceFields | CoreDataFlags.PrpResourceFields | CoreDataFlags.Detail | CoreDataFlags.Detail1;
		}
		#endregion

		#region Descriptor Class
		/// <summary>
		/// Maps a property id to its descriptor. Fixed key properties are checked first, then
		/// indexed field filter ids, then factors and comments; any id left over falls to the base
		/// descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.TaskSelection)
				{
					return ThreePointEstimate.TaskSelectionProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.Category)
				{
					return ThreePointEstimate.CategoryProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.Resource)
				{
					return ThreePointEstimate.ResourceProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.ResourceType)
				{
					return ThreePointEstimate.ResourceTypeProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.ResourceClass)
				{
					return ThreePointEstimate.ResourceClassProperty.GetDescriptor();
				}
				else
				{
					IBOPropertyDescriptor descriptor;

					// The || short-circuits: if the resource field descriptor claims the id, the
					// assignment field descriptor is never asked.
					if (ThreePointEstimate.ResourceFieldProperty.TryGetDescriptor(propertyId, out descriptor)
						|| ThreePointEstimate.ResourceAssignmentFieldProperty.TryGetDescriptor(propertyId, out descriptor))
					{
						return descriptor;
					}
				}

				if (propertyId == PropertyIds.BestCaseFactor)
				{
					return ThreePointEstimate.BestCaseFactorProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.WorstCaseFactor)
				{
					return ThreePointEstimate.WorstCaseFactorProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.BestCaseComment)
				{
					return ThreePointEstimate.BestCaseCommentProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.WorstCaseComment)
				{
					return ThreePointEstimate.WorstCaseCommentProperty.GetDescriptor();
				}

				return base.GetPropertyDescriptor(propertyId);
			}
		}
		#endregion

		#region UniqueKeyRule Class
		/// <summary>
		/// Rejects an estimate whose key data equals that of any other estimate in the same parent
		/// collection. Each validation scans the whole collection, so the cost grows with the
		/// number of siblings.
		/// </summary>
		public sealed class UniqueKeyRule : BOValidationRule
		{
			internal UniqueKeyRule()
			{ }

			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				// The rule is re-run when any key property changes, including the indexed field
				// filters.
				return propertyId.IsAnyOf(PropertyIds.TaskSelection, PropertyIds.Category, PropertyIds.Resource, PropertyIds.ResourceType, PropertyIds.ResourceClass,
					PropertyIds.ResourceField, PropertyIds.PrpResourceField);
			}

			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				ThreePointEstimate estimate = (ThreePointEstimate)component;

				foreach (ThreePointEstimate item in estimate.ParentCollection.items)
				{
					// The estimate itself is skipped by reference, so only a second entry with
					// equal key data counts as a duplicate.
					if (!ReferenceEquals(item, estimate) && item.dataBuffer.KeyDataEquals(estimate.dataBuffer))
					{
						errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.UniquenessViolated, component.ComponentDescription);
						errorInfo.InvalidProperties.Add(PropertyIds.TaskSelection, BOPropertyDescription.TaskSelection, estimate.TaskSelection);

						// Only the property of the active category is reported as invalid, next to
						// the task selection and both field filter sets. A category outside the
						// three handled values throws instead of reporting.
						switch (estimate.Category)
						{
							case ThreePointEstimateFilterItemType.Resource:
								errorInfo.InvalidProperties.Add(PropertyIds.Resource, BOPropertyDescription.Resource, estimate.Resource);
								break;
							case ThreePointEstimateFilterItemType.ResourceType:
								errorInfo.InvalidProperties.Add(PropertyIds.ResourceType, BOPropertyDescription.ResourceType, estimate.ResourceType);
								break;
							case ThreePointEstimateFilterItemType.ResourceClass:
								errorInfo.InvalidProperties.Add(PropertyIds.ResourceClass, BOPropertyDescription.ResourceClass, estimate.ResourceClass);
								break;
							default:
								throw new InvalidOperationException();
						}

						errorInfo.InvalidProperties.Add(PropertyIds.ResourceField, BOPropertyDescription.ResourceField, estimate.ResourceFields);
						errorInfo.InvalidProperties.Add(PropertyIds.PrpResourceField, BOPropertyDescription.PrpResourceField, estimate.ResourceAssignmentFields);

						return false;
					}
				}

				return true;
			}
		}
		#endregion

		#region ElementRequiredRule
		/// <summary>
		/// Only the resource-type category is checked here: it fails when no resource type is set.
		/// The resource and class categories are not checked by this rule.
		/// </summary>
		public sealed class ElementRequiredRule : BOValidationRule
		{
			internal ElementRequiredRule()
			{ }

			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				// Re-evaluated when the category or the resource type changes, since either can
				// switch the failure on or off.
				return propertyId.IsAnyOf(PropertyIds.Category, PropertyIds.ResourceType);
			}

			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				ThreePointEstimate estimate = (ThreePointEstimate)component;

				if (estimate.dataBuffer.Type == ThreePointEstimateFilterItemType.ResourceType && !estimate.dataBuffer.ResourceType.HasValue)
				{
					errorInfo.Message = BOExceptionMessage.ThreePointEstimate_ElementRequired;
					errorInfo.InvalidProperties.Add(PropertyIds.ResourceType, BOPropertyDescription.ResourceType);
					return false;
				}

				return true;
			}
		}
		#endregion

		#region TaskSelectionProperty Class
		/// <summary>
		/// Each descriptor class has one shared instance, reached through GetDescriptor, and reads
		/// or writes its value directly on the estimate's data buffer.
		/// </summary>
		public sealed class TaskSelectionProperty : BOReferencePropertyDescriptor<ThreePointEstimate, TaskSelection>
		{
			private static readonly TaskSelectionProperty sharedDescriptor = new TaskSelectionProperty();

			public static TaskSelectionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TaskSelectionProperty() : base(PropertyIds.TaskSelection)
			{ }

			protected override BOPropertyValue<TaskSelection> CoreGetValue(ThreePointEstimate component)
			{
				return component.dataBuffer.TaskSelection;
			}

			protected override void CoreSetValue(ThreePointEstimate component, BOPropertyValue<TaskSelection> value)
			{
				component.dataBuffer.TaskSelection = value.Value;
			}
		}
		#endregion

		#region CategoryProperty Class
		public sealed class CategoryProperty : BOEnumPropertyDescriptor<ThreePointEstimate, ThreePointEstimateFilterItemType>
		{
			private static readonly CategoryProperty sharedDescriptor = new CategoryProperty();

			public static CategoryProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private CategoryProperty() : base(PropertyIds.Category)
			{ }

			protected override BOPropertyValue<ThreePointEstimateFilterItemType> CoreGetValue(ThreePointEstimate component)
			{
				return component.dataBuffer.Type;
			}

			protected override void CoreSetValue(ThreePointEstimate component, BOPropertyValue<ThreePointEstimateFilterItemType> value)
			{
				component.dataBuffer.Type = value.Value;
			}
		}
		#endregion

		#region ResourceProperty Class
		public sealed class ResourceProperty : BOReferencePropertyDescriptor<ThreePointEstimate, Resource>
		{
			private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();

			public static ResourceProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ResourceProperty() : base(PropertyIds.Resource)
			{ }

			/// <summary>
			/// The resource is stored as a filter value, so it can hold a concrete resource or an
			/// any-resource state instead of a plain reference.
			/// </summary>
			protected override bool CoreIsFilterValueType()
			{
				return true;
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				// Here the context-level answer is Dynamic(false), while the type and class
				// descriptors return Dynamic(true).
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsUndefined(ThreePointEstimate component)
			{
				// The resource counts as undefined whenever the category is not a resource
				// category.
				return !component.dataBuffer.Type.IsResource();
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<Resource> CoreGetValue(ThreePointEstimate component)
			{
				// Converts the buffer's filter value into a property value; the setter converts it
				// back with ToFilterValue.
				return component.dataBuffer.Resource.ToPropertyValue();
			}

			protected override void CoreSetValue(ThreePointEstimate component, BOPropertyValue<Resource> value)
			{
				component.dataBuffer.Resource = value.ToFilterValue();
			}
		}
		#endregion

		#region ResourceTypeProperty Class
		public sealed class ResourceTypeProperty : BOEnumPropertyDescriptor<ThreePointEstimate, ResourceType>
		{
			private static readonly ResourceTypeProperty sharedDescriptor = new ResourceTypeProperty();

			public static ResourceTypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ResourceTypeProperty() : base(PropertyIds.ResourceType)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsUndefined(ThreePointEstimate component)
			{
				// Undefined unless the category is a type category; the class descriptor below
				// follows the same pattern with IsClass.
				return !component.dataBuffer.Type.IsType();
			}

			protected override BOPropertyValue<ResourceType> CoreGetValue(ThreePointEstimate component)
			{
				return component.dataBuffer.ResourceType.ToPropertyValue();
			}

			protected override void CoreSetValue(ThreePointEstimate component, BOPropertyValue<ResourceType> value)
			{
				component.dataBuffer.ResourceType = value.Value;
			}
		}
		#endregion

		#region ResourceClassProperty Class
		public sealed class ResourceClassProperty : BOReferencePropertyDescriptor<ThreePointEstimate, ResourceClass>
		{
			private static readonly ResourceClassProperty sharedDescriptor = new ResourceClassProperty();

			public static ResourceClassProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ResourceClassProperty() : base(PropertyIds.ResourceClass)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsUndefined(ThreePointEstimate component)
			{
				return !component.dataBuffer.Type.IsClass();
			}

			protected override BOPropertyValue<ResourceClass> CoreGetValue(ThreePointEstimate component)
			{
				return component.dataBuffer.ResourceClass;
			}

			protected override void CoreSetValue(ThreePointEstimate component, BOPropertyValue<ResourceClass> value)
			{
				component.dataBuffer.ResourceClass = value.Value;
			}
		}
		#endregion

		#region ResourceFieldProperty Class
		public sealed class ResourceFieldProperty : ResourceFieldValueFilterPropertyDescriptor<ThreePointEstimate>
		{
			/// <summary>
			/// Base id that both the unindexed descriptor and every indexed one share; indexed ids
			/// are derived from it.
			/// </summary>
			public static readonly BOCorePropertyId BaseId = DefaultBaseId;

			private static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);

			public static ResourceFieldProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Returns a new descriptor on every call for the indexed id; only the unindexed
			/// descriptor is shared.
			/// </summary>
			public static ResourceFieldProperty GetDescriptor(int index)
			{
				return new ResourceFieldProperty(BaseId.Indexed(index));
			}

			/// <summary>
			/// Accepts only ids whose base is BaseId. With no index it returns the shared
			/// descriptor, and with an int index it returns a new indexed one. An index of any
			/// other type, or a different base, gives false and null.
			/// </summary>
			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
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

			private ResourceFieldProperty(BOPropertyId id) : base(id)
			{ }

			/// <summary>
			/// Both the indexed and unindexed descriptors read the same resource field filter
			/// buffer.
			/// </summary>
			internal override ResourceFieldsFilterBuffer CoreGetValueBuffer(ThreePointEstimate component)
			{
				return component.dataBuffer.ResourceFields;
			}
		}
		#endregion

		#region ResourceAssignmentFieldProperty Class
		/// <summary>
		/// Same lookup scheme as ResourceFieldProperty, but it is bound to the assignment field
		/// filter buffer.
		/// </summary>
		public sealed class ResourceAssignmentFieldProperty : PrpResourceFieldValueFilterPropertyDescriptor<ThreePointEstimate>
		{
			public static readonly BOCorePropertyId BaseId = DefaultBaseId;

			private static readonly ResourceAssignmentFieldProperty sharedDescriptor = new ResourceAssignmentFieldProperty(BaseId);

			public static ResourceAssignmentFieldProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			public static ResourceAssignmentFieldProperty GetDescriptor(int index)
			{
				return new ResourceAssignmentFieldProperty(BaseId.Indexed(index));
			}

			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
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
						value = new ResourceAssignmentFieldProperty(propertyId);
						return true;
					}
				}

				value = null;
				return false;
			}

			private ResourceAssignmentFieldProperty(BOPropertyId id) : base(id)
			{ }

			internal override ResourceFieldsFilterBuffer CoreGetValueBuffer(ThreePointEstimate component)
			{
				return component.dataBuffer.ResourceAssignmentFields;
			}
		}
		#endregion

		#region BestCaseFactorProperty Class
		public sealed class BestCaseFactorProperty : BOFactorPropertyDescriptor<ThreePointEstimate>
		{
			private static readonly BestCaseFactorProperty sharedDescriptor = new BestCaseFactorProperty();

			public static BestCaseFactorProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private BestCaseFactorProperty() : base(PropertyIds.BestCaseFactor)
			{ }

			/// <summary>
			/// Not required: a null factor is allowed and means the parent collection default
			/// applies, as GetActualBestCaseFactor shows.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return false;
			}

			/// <summary>
			/// Because actual values are supported, CoreGetActualValue supplies the effective
			/// factor even when the stored one is null.
			/// </summary>
			protected override bool CoreSupportsActualValue()
			{
				return true;
			}

			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				// Range 0 to 1 with the bounds set to IncludeMax, so 1 is within range.
				return Range(0, 1, RangeBounds.IncludeMax);
			}

			protected override BOPropertyValue<double> CoreGetValue(ThreePointEstimate component)
			{
				return component.dataBuffer.BestCaseFactor.ToPropertyValue();
			}

			protected override BOPropertyValue<double> CoreGetActualValue(ThreePointEstimate component)
			{
				return component.GetActualBestCaseFactor();
			}

			protected override void CoreSetValue(ThreePointEstimate component, BOPropertyValue<double> value)
			{
				// Stores null when the property value carries none, which puts the estimate back
				// on the collection default.
				component.dataBuffer.BestCaseFactor = value.ToNullable();
			}
		}
		#endregion

		#region WorstCaseFactorProperty Class
		public sealed class WorstCaseFactorProperty : BOFactorPropertyDescriptor<ThreePointEstimate>
		{
			private static readonly WorstCaseFactorProperty sharedDescriptor = new WorstCaseFactorProperty();

			public static WorstCaseFactorProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private WorstCaseFactorProperty() : base(PropertyIds.WorstCaseFactor)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return false;
			}

			protected override bool CoreSupportsActualValue()
			{
				return true;
			}

			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				// Range 1 to 999 with inclusive bounds, so both 1 and 999 are accepted.
				return Range(1, 999, RangeBounds.Inclusive);
			}

			protected override BOPropertyValue<double> CoreGetValue(ThreePointEstimate component)
			{
				return component.dataBuffer.WorstCaseFactor.ToPropertyValue();
			}

			protected override BOPropertyValue<double> CoreGetActualValue(ThreePointEstimate component)
			{
				return component.GetActualWorstCaseFactor();
			}

			protected override void CoreSetValue(ThreePointEstimate component, BOPropertyValue<double> value)
			{
				component.dataBuffer.WorstCaseFactor = value.ToNullable();
			}
		}
		#endregion

		#region BestCaseCommentProperty Class
		public sealed class BestCaseCommentProperty : BOCommentsPropertyDescriptor<ThreePointEstimate>
		{
			private static readonly BestCaseCommentProperty sharedDescriptor = new BestCaseCommentProperty();

			public static BestCaseCommentProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private BestCaseCommentProperty()
			{ }

			/// <summary>
			/// Comment text is read from and written to the buffer as is; neither comment property
			/// declares a range or a required check here.
			/// </summary>
			protected override BOPropertyValue<string> CoreGetValue(ThreePointEstimate component)
			{
				return component.dataBuffer.BestCaseComment.ToPropertyValue();
			}

			protected override void CoreSetValue(ThreePointEstimate component, BOPropertyValue<string> value)
			{
				component.dataBuffer.BestCaseComment = value.Value;
			}
		}
		#endregion

		#region WorstCaseCommentProperty Class
		public sealed class WorstCaseCommentProperty : BOCommentsPropertyDescriptor<ThreePointEstimate>
		{
			private static readonly WorstCaseCommentProperty sharedDescriptor = new WorstCaseCommentProperty();

			public static WorstCaseCommentProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private WorstCaseCommentProperty()
			{ }

			protected override BOPropertyValue<string> CoreGetValue(ThreePointEstimate component)
			{
				return component.dataBuffer.WorstCaseComment.ToPropertyValue();
			}

			protected override void CoreSetValue(ThreePointEstimate component, BOPropertyValue<string> value)
			{
				component.dataBuffer.WorstCaseComment = value.Value;
			}
		}
		#endregion

		#region ResourceFieldsFilter Class
		/// <summary>
		/// Field filter view for resource fields; its entries are reached through the shared
		/// ResourceFieldProperty descriptor.
		/// </summary>
		public sealed class ResourceFieldsFilter : ResourceFieldsFilter<ThreePointEstimate>
		{
			internal ResourceFieldsFilter(ThreePointEstimate parent) : base(parent)
			{ }

			protected override ResourceFieldValueFilterPropertyDescriptorBase<ThreePointEstimate> GetFieldDescriptor()
			{
				return ResourceFieldProperty.GetDescriptor();
			}
		}
		#endregion

		#region ResourceAssignmentFieldsFilter Class
		/// <summary>
		/// Same as ResourceFieldsFilter but for assignment fields, through
		/// ResourceAssignmentFieldProperty.
		/// </summary>
		public sealed class ResourceAssignmentFieldsFilter : PrpResourceFieldsFilter<ThreePointEstimate>
		{
			internal ResourceAssignmentFieldsFilter(ThreePointEstimate parent) : base(parent)
			{ }

			protected override ResourceFieldValueFilterPropertyDescriptorBase<ThreePointEstimate> GetFieldDescriptor()
			{
				return ResourceAssignmentFieldProperty.GetDescriptor();
			}
		}
		#endregion

		#region FilterContext Class
		/// <summary>
		/// Per-assignment lookup cache used while one filter tree is evaluated. It is a struct
		/// passed by ref through every Matches call, so values fetched by one node (info, resource,
		/// class, type, field values) stay cached for later nodes; a copy would lose them.
		/// </summary>
		private struct FilterContext
		{
			private IResourceAssignment assignment;
			private CacheFlags flags;
			private ResourceAssignmentInfo info;
			private IBaseResource resource;
			private ResourceClass resourceClass;
			private ResourceType resourceType;
			private MapBuffer<IResourceFieldDefinition, IResourceFieldStandardValue> fieldBuffer;

			public FilterContext(IResourceAssignment assignment)
			{
				// Resetting to default clears every cache flag and leaves fieldBuffer uncreated,
				// so the first read of each value goes to the assignment.
				this = default(FilterContext);
				this.assignment = assignment;
			}

			public IResourceAssignment Assignment
			{
				get { return assignment; }
			}

			public ResourceAssignmentInfo Info
			{
				get
				{
					if (!flags.HasFlag(CacheFlags.Info))
					{
						info = Assignment.Info;
						flags |= CacheFlags.Info;
					}

					return info;
				}
			}

			public IBaseResource Resource
			{
				get
				{
					if (!flags.HasFlag(CacheFlags.Resource))
					{
						// Resource is derived from the cached Info, so reading it first also fills
						// the Info cache.
						resource = Info.Resource;
						flags |= CacheFlags.Resource;
					}

					return resource;
				}
			}

			public ResourceClass ResourceClass
			{
				get
				{
					if (!flags.HasFlag(CacheFlags.ResourceClass))
					{
						resourceClass = Info.ResourceClass;
						flags |= CacheFlags.ResourceClass;
					}

					return resourceClass;
				}
			}

			public ResourceType ResourceType
			{
				get
				{
					if (!flags.HasFlag(CacheFlags.ResourceType))
					{
						// Derived from Resource; this would fail on a null resource, which is why
						// Matches checks Resource before evaluating any filter.
						resourceType = Resource.Type;
						flags |= CacheFlags.ResourceType;
					}

					return resourceType;
				}
			}

			public IResourceFieldStandardValue ResourceField(IResourceFieldDefinition field)
			{
				// Resource fields and assignment fields share one cache keyed by field definition,
				// differing only in which reader fills it.
				return GetValue(field, (target, index) => target.GetResourceField(index));
			}

			public IResourceFieldStandardValue ResourceAssignmentField(IResourceFieldDefinition field)
			{
				return GetValue(field, (target, index) => target.GetField(index));
			}

			private IResourceFieldStandardValue GetValue(IResourceFieldDefinition field, Func<ResourceAssignmentInfo, int, IResourceFieldStandardValue> valueReader)
			{
				// A buffer that reports no key comparer is treated as not yet created, since the
				// struct starts zeroed; it is allocated on the first field lookup only.
				if (fieldBuffer.KeyComparer == null)
				{
					fieldBuffer = new MapBuffer<IResourceFieldDefinition, IResourceFieldStandardValue>(0);
				}

				IResourceFieldStandardValue value;

				if (!fieldBuffer.TryGetValue(field, out value))
				{
					// A field that is not accessible caches and returns null instead of a value,
					// so the match function sees null for it. Accessible fields are read by the
					// field's position.
					fieldBuffer.Add(field, value = ((ICoreComponent)field).IsAccessible() ? valueReader(Info, ((IPositionProvider)field).Position) : null);
				}

				return value;
			}

			/// <summary>
			/// One bit per cached value; a set bit means the matching field already holds the
			/// fetched value.
			/// </summary>
			[Flags]
			private enum CacheFlags
			{
				Info = 1,
				Resource = 2,
				ResourceClass = 4,
				ResourceType = 8
			}
		}
		#endregion

		#region Filter Class
		/// <summary>
		/// Predicate tree over assignments. Leaf filters test one criterion, AndFilter chains two,
		/// and the Any and None singletons stand for always-true and always-false so And can
		/// simplify.
		/// </summary>
		private abstract class Filter
		{
			public static readonly Filter Any = new AnyFilter();
			public static readonly Filter None = new NoneFilter();

			public abstract bool Matches(ref FilterContext context);

			public static Filter TaskSelection(TaskSelection value)
			{
				return new TaskSelectionFilter() { value = value };
			}

			public static Filter Resource(IBaseResource value)
			{
				return new ResourceFilter() { value = value };
			}

			public static Filter ResourceClass(ResourceClass value)
			{
				return new ResourceClassFilter() { value = value };
			}

			public static Filter ResourceType(ResourceType value)
			{
				return new ResourceTypeFilter() { value = value };
			}

			public static Filter ResourceField(IResourceFieldDefinition field, ResourceFieldValueFilter value)
			{
				return new ResourceFieldFilter(field, value);
			}

			public static Filter ResourceAssignmentField(IResourceFieldDefinition field, ResourceFieldValueFilter value)
			{
				return new ResourceAssignmentFieldFilter(field, value);
			}

			/// <summary>
			/// Simplifies using the singletons' identities: And(X, None) gives None, And(Any, X)
			/// gives X, and only two real filters produce a new AndFilter. Building from Any with
			/// no criteria therefore stays Any.
			/// </summary>
			public static Filter And(Filter left, Filter right)
			{
				if (ReferenceEquals(left, None) || ReferenceEquals(right, None))
				{
					return None;
				}
				else if (ReferenceEquals(left, Any))
				{
					return right;
				}
				else if (ReferenceEquals(right, Any))
				{
					return left;
				}

				return new AndFilter() { left = left, right = right };
			}

			private sealed class TaskSelectionFilter : Filter
			{
				public TaskSelection value;

				public override bool Matches(ref FilterContext context)
				{
					// The task predicate is taken from the selection on every Matches call, not
					// stored.
					return value.GetFilter<Task>()(context.Assignment.Task);
				}
			}

			private sealed class ResourceFilter : Filter
			{
				public IBaseResource value;

				public override bool Matches(ref FilterContext context)
				{
					// Identity comparison: only the same resource instance matches.
					return ReferenceEquals(context.Resource, value);
				}
			}

			private sealed class ResourceClassFilter : Filter
			{
				public ResourceClass value;

				public override bool Matches(ref FilterContext context)
				{
					return ReferenceEquals(context.ResourceClass, value);
				}
			}

			private sealed class ResourceTypeFilter : Filter
			{
				public ResourceType value;

				public override bool Matches(ref FilterContext context)
				{
					return context.ResourceType == value;
				}
			}

			private sealed class ResourceFieldFilter : Filter
			{
				private readonly IResourceFieldDefinition field;
				private readonly Func<IResourceFieldStandardValue, bool> matchFunc;

				public ResourceFieldFilter(IResourceFieldDefinition field, ResourceFieldValueFilter value)
				{
					this.field = field;
					// The match function is built once, when the filter is created, and reused for
					// every assignment tested.
					this.matchFunc = value.CreateMatchFunc();
				}

				public override bool Matches(ref FilterContext context)
				{
					return matchFunc(context.ResourceField(field));
				}
			}

			private sealed class ResourceAssignmentFieldFilter : Filter
			{
				private readonly IResourceFieldDefinition field;
				private readonly Func<IResourceFieldStandardValue, bool> matchFunc;

				public ResourceAssignmentFieldFilter(IResourceFieldDefinition field, ResourceFieldValueFilter value)
				{
					this.field = field;
					this.matchFunc = value.CreateMatchFunc();
				}

				public override bool Matches(ref FilterContext context)
				{
					return matchFunc(context.ResourceAssignmentField(field));
				}
			}

			private sealed class AndFilter : Filter
			{
				public Filter left, right;

				public override bool Matches(ref FilterContext context)
				{
					// Short-circuits, so when the left side fails the right side's context lookups
					// never run.
					return left.Matches(ref context) && right.Matches(ref context);
				}
			}

			private sealed class AnyFilter : Filter
			{
				public override bool Matches(ref FilterContext context)
				{
					return true;
				}
			}

			private sealed class NoneFilter : Filter
			{
				public override bool Matches(ref FilterContext context)
				{
					return false;
				}
			}
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Every public property below goes through its shared descriptor instead of touching the
		/// buffer directly.
		/// </summary>
		public new TaskSelection TaskSelection
		{
			get { return TaskSelectionProperty.GetDescriptor().GetValue(this); }
			set { TaskSelectionProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the category used to select resources to estimate on.
		/// </summary>
		public ThreePointEstimateFilterItemType Category
		{
			get { return CategoryProperty.GetDescriptor().GetValue(this); }
			set { CategoryProperty.GetDescriptor().SetValue(this, value); }
		}

		public new FilterValue<Resource> Resource
		{
			// Returns the raw filter value, which can represent any resource rather than one
			// resource.
			get { return ResourceProperty.GetDescriptor().GetFilterValue(this).Value; }
			set { ResourceProperty.GetDescriptor().SetFilterValue(this, value); }
		}

		public ResourceType ResourceType
		{
			get { return ResourceTypeProperty.GetDescriptor().GetValue(this); }
			set { ResourceTypeProperty.GetDescriptor().SetValue(this, value); }
		}

		public new ResourceClass ResourceClass
		{
			get { return ResourceClassProperty.GetDescriptor().GetValue(this); }
			set { ResourceClassProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets the Resource fields filter for this estimate.
		/// </summary>
		public ResourceFieldsFilter ResourceFields
		{
			get
			{
				// The field filter object is created lazily inside an accessible scope and then
				// reused.
				using (OpenAccessibleScope())
				{
					return resourceFields ?? (resourceFields = new ResourceFieldsFilter(this));
				}
			}
		}

		/// <summary>
		/// Gets the ResourceAssignment fields filter for this estimate.
		/// </summary>
		public ResourceAssignmentFieldsFilter ResourceAssignmentFields
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return resourceAssignmentFields ?? (resourceAssignmentFields = new ResourceAssignmentFieldsFilter(this));
				}
			}
		}
		/// <summary>
		/// Gets or sets the best case adjustment factor.
		/// </summary>
		public double? BestCaseFactor
		{
			get { return BestCaseFactorProperty.GetDescriptor().GetNullableValue(this); }
			set { BestCaseFactorProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		/// <summary>
		/// Gets the actual value for the <see cref="BestCaseFactor"/> property.
		/// </summary>
		public double ActualBestCaseFactor
		{
			// Goes through the descriptor's actual value path, which ends in
			// GetActualBestCaseFactor and so falls back to the collection default.
			get { return BestCaseFactorProperty.GetDescriptor().GetActualPropertyValue(this).Value; }
		}

		/// <summary>
		/// Gets or sets the worst case adjustment factor.
		/// </summary>
		public double? WorstCaseFactor
		{
			get { return WorstCaseFactorProperty.GetDescriptor().GetNullableValue(this); }
			set { WorstCaseFactorProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the best case comment.
		/// </summary>
		public string BestCaseComment
		{
			get { return BestCaseCommentProperty.GetDescriptor().GetValue(this); }
			set { BestCaseCommentProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the worst case comment.
		/// </summary>
		public string WorstCaseComment
		{
			get { return WorstCaseCommentProperty.GetDescriptor().GetValue(this); }
			set { WorstCaseCommentProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets the actual worst case factor.
		/// </summary>
		public double ActualWorstCaseFactor
		{
			get { return WorstCaseFactorProperty.GetDescriptor().GetActualPropertyValue(this).Value; }
		}

		/// <summary>
		/// Gets the position of the estimate within the parent collection.
		/// </summary>
		public int Position
		{
			// Zero-based index of this estimate in the parent collection.
			get { return index; }
		}

		/// <summary>
		/// Gets the priority of the estimate within the parent collection.
		/// </summary>
		public int Priority
		{
			// Reverses the position: with 5 estimates, index 0 has priority 4 and index 4 has
			// priority 0.
			get { return parentCollection.CoreCount - index - 1; }
		}

		#endregion

		#region ILibraryReferenceContainer Members

		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			// A resource filter value with no concrete resource is resolved as null via
			// ToValue(null).
			resolver.Resolve(dataBuffer.Resource.GetValueOrDefault().ToValue(null));
			resolver.Resolve(dataBuffer.ResourceClass);
			resolver.Resolve(ResourceFields);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Builds the tree in a fixed order: task selection, then exactly one category criterion,
		/// then each resource field filter, then each assignment field filter. Criteria left at any
		/// add nothing. Example: no task selection, class category with class C, and one set field
		/// F gives And(Any, Class C), which is Class C, and then And(Class C, Field F).
		/// </summary>
		private static Filter CreateFilter(ThreePointEstimate item)
		{
			Filter filter = Filter.Any;
			TaskSelection tasks = item.TaskSelection;

			if (tasks != null)
			{
				filter = Filter.TaskSelection(tasks);
			}

			ThreePointEstimateFilterItemType category = item.Category;

			// Type and class categories are tested first; every other category takes the resource
			// branch.
			if (category.IsType())
			{
				filter = Filter.And(filter, Filter.ResourceType(item.ResourceType));
			}
			else if (category.IsClass())
			{
				filter = Filter.And(filter, Filter.ResourceClass(item.ResourceClass));
			}
			else
			{
				FilterValue<Resource> resource = item.Resource;

				// An any-resource value adds no constraint, so the category alone does not narrow
				// the match.
				if (!resource.IsAny)
				{
					filter = Filter.And(filter, Filter.Resource(resource.Value));
				}
			}

			foreach (KeyValuePair<IResourceFieldDefinition, ResourceFieldValueFilter> pair in item.ResourceFields)
			{
				if (!pair.Value.IsAny)
				{
					filter = Filter.And(filter, Filter.ResourceField(pair.Key, pair.Value));
				}
			}

			foreach (KeyValuePair<IResourceFieldDefinition, ResourceFieldValueFilter> pair in item.ResourceAssignmentFields)
			{
				if (!pair.Value.IsAny)
				{
					filter = Filter.And(filter, Filter.ResourceAssignmentField(pair.Key, pair.Value));
				}
			}

			return filter;
		}

		/// <summary>
		/// Builds the tree only when none is cached and the buffer reports a valid resource filter.
		/// Otherwise null comes back and nothing is stored, so the check is repeated on the next
		/// call.
		/// </summary>
		private Filter GetFilter()
		{
			if (filter == null && dataBuffer.HasValidResourceFilter())
			{
				filter = CreateFilter(this);
			}

			return filter;
		}

		private void InvalidateFilter()
		{
			// The cached filter is always dropped. It is rebuilt on next use, or stays null while
			// the buffer has no valid resource filter.
			if (filter != null)
			{
				filter = null;
			}
		}

		/// <summary>
		/// Returns false when no filter can be built. Otherwise a fresh context per call caches
		/// lookups for this one assignment. The assignment's info must be accessible and it must
		/// have a resource before the filter tree runs.
		/// </summary>
		internal bool Matches(IResourceAssignment source)
		{
			Filter filter = GetFilter();

			if (filter == null)
			{
				return false;
			}

			FilterContext context = new FilterContext(source);

			return context.Info.IsAccessible() && context.Resource != null && filter.Matches(ref context);
		}

		/// <summary>
		/// Defaults come from the parent collection and are shared by all estimates in it.
		/// </summary>
		internal double GetDefaultBestCaseFactor()
		{
			return parentCollection.GetDefaultBestCaseFactor();
		}
		internal double GetActualBestCaseFactor()
		{
			// The estimate's own factor wins when set. Example: a null stored factor with a
			// collection default of 0.8 gives 0.8, and a stored 0.5 gives 0.5.
			return dataBuffer.BestCaseFactor ?? GetDefaultBestCaseFactor();
		}

		internal double GetDefaultWorstCaseFactor()
		{
			return parentCollection.GetDefaultWorstCaseFactor();
		}

		internal double GetActualWorstCaseFactor()
		{
			// Same fallback as the best case: the stored worst case factor, or the collection
			// default when it is null.
			return dataBuffer.WorstCaseFactor ?? GetDefaultWorstCaseFactor();
		}
		#endregion
	}
}
