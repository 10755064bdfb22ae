/*
 * Models one detail row of a resource set table element; the row points at either a single
 * Resource or a ResourceSet and carries a factor. Loading and saving go through UpdateContent and
 * PushContent, which branch on whether a resource is present, and the learning curve and resource
 * fields are kept only in the resource case. Element, Resource and ResourceSet all read and write
 * through the one ElementProperty descriptor, whose setter rebuilds or clears the resource fields
 * and learning curve to match the new target. All instances share one static rule array, which
 * includes a check that no sibling in the parent collection has the same key.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	public sealed class ResourceSetTableElementDetail
		: ChildEntity<ResourceSetTableElement, ResourceSetTableElementDetailCollection, ResourceSetTableElementDetail,
			ResourceSetTableElementData.Detail, ResourceSetTableElementDetailDataBuffer,
			BOEditContext<ResourceSetTableElementDetailDataBuffer>>.BMObject,
			ILearningCurveDefinitionContainer
	{
		#region Constructors

		private ResourceSetTableElementDetail()
		{
		}

		#endregion

		#region Overrides

		/// <summary>
		/// The component title comes from the referenced element, so it changes whenever Element is
		/// reassigned.
		/// </summary>
		protected override string GetComponentTitle()
		{
			return Element.GetNameOrDefault();
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// A new detail starts with a factor of 1 and an empty learning curve; a curve is set
			// up only when a resource is assigned through ElementProperty.
			dataBuffer.Factor = 1;
			dataBuffer.LearningCurve.Clear();
		}

		/// <summary>
		/// A source whose Resource carries an Id is loaded as a resource detail and keeps its
		/// stored learning curve. Otherwise ResourceSetId is resolved against the parent library's
		/// resource sets and the curve is cleared. Factor is copied in both cases.
		/// </summary>
		protected override void UpdateContent(ResourceSetTableElementData.Detail source)
		{
			if (source.Resource.Id.HasValue)
			{
				dataBuffer.Resource.UpdateContent(source.Resource);
				dataBuffer.LearningCurve = source.LearningCurve;
			}
			else
			{
				dataBuffer.ResourceSet = ParentLibrary.ResourceSets.Resolve(source.ResourceSetId.Value);
				dataBuffer.LearningCurve.Clear();
			}

			dataBuffer.Factor = source.Factor;
		}

		/// <summary>
		/// Works as the reverse of UpdateContent: a buffer with a resource source writes the
		/// resource and its curve. Otherwise the element's Id is written as ResourceSetId and the
		/// target curve is cleared, so a set detail never stores a curve.
		/// </summary>
		protected override void PushContent(ref ResourceSetTableElementData.Detail target)
		{
			if (dataBuffer.Resource.Source != null)
			{
				dataBuffer.Resource.PushContent(ref target.Resource);
				target.LearningCurve = dataBuffer.LearningCurve;
			}
			else
			{
				target.ResourceSetId = dataBuffer.Element.Id;
				target.LearningCurve.Clear();
			}

			target.Factor = dataBuffer.Factor;
		}

		/// <summary>
		/// Two buffers count as equal only when they have the same key, exactly equal factors and
		/// equal learning curve data. The factors are compared with plain double ==, so 1.0 and
		/// 0.9999999 differ.
		/// </summary>
		protected override bool DataEquals(ResourceSetTableElementDetailDataBuffer x,
			ResourceSetTableElementDetailDataBuffer y)
		{
			return KeyDataEquals(x, y) && x.Factor == y.Factor &&
				LearningCurveDefinitionData.DataEquals(ref x.LearningCurve, ref y.LearningCurve);
		}

		/// <summary>
		/// Compares the data that identifies a detail within its table. Unless both buffers are of
		/// type Resource, the result is whether both ResourceSet references are the same instance;
		/// for example, two set details that point at one ResourceSet object are equal. When both
		/// are resources, the resource buffers' own Equals decides.
		/// </summary>
		private static bool KeyDataEquals(ResourceSetTableElementDetailDataBuffer x,
			ResourceSetTableElementDetailDataBuffer y)
		{
			var type = x.Type;

			if (type != y.Type || type != ResourceSetElementType.Resource)
				return ReferenceEquals(x.ResourceSet, y.ResourceSet);

			return x.Resource.Equals(y.Resource);
		}

		/// <summary>
		/// Every instance returns the same static array.
		/// </summary>
		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Each read creates a new wrapper that holds no data of its own and reads and writes the
		/// owner's buffer, so wrappers from separate reads see the same curve.
		/// </summary>
		public General.LearningCurveDefinition LearningCurve => new LearningCurveDefinition(this);

		public ResourceSetElementType Category
		{
			get
			{
				// The buffer type is read inside the object's synchronization scope, after a check
				// that the object may be accessed.
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					return dataBuffer.Type;
				}
			}
		}

		/// <summary>
		/// Element, Resource and ResourceSet share one descriptor, so assigning any of them
		/// replaces the single target; the typed getters return null when the target is of the
		/// other kind.
		/// </summary>
		public BusinessEntity Element
		{
			get { return ElementProperty.GetDescriptor().GetValue(this); }
			set { ElementProperty.GetDescriptor().SetValue(this, value); }
		}

		public Resource Resource
		{
			get { return ElementProperty.GetDescriptor().GetValue(this) as Resource; }
			set { ElementProperty.GetDescriptor().SetValue(this, value); }
		}

		public ResourceSet ResourceSet
		{
			get { return ElementProperty.GetDescriptor().GetValue(this) as ResourceSet; }
			set { ElementProperty.GetDescriptor().SetValue(this, value); }
		}

		public ResourceFieldCollection ResourceFields
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();

					// The collection is created on first access and cached; it only wraps this
					// detail and is reused afterwards.
					if (resourceFields == null)
						resourceFields = new ResourceFieldCollection(this);

					return resourceFields;
				}
			}
		}

		public double Factor
		{
			get { return FactorProperty.GetDescriptor().GetValue(this); }
			set { FactorProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#region Fields

		/// <summary>
		/// Element and Factor are required, and UniqueKeyRule rejects a key that a sibling already
		/// has.
		/// </summary>
		private static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(ElementProperty.GetDescriptor()),
			new BORequiredPropertyRule(FactorProperty.GetDescriptor()),
			new UniqueKeyRule()
		};

		private ResourceFieldCollection resourceFields;

		#endregion

		#region Rules

		/// <summary>
		/// Reports a duplicate when another detail in the same parent collection has an equal key
		/// according to KeyDataEquals.
		/// </summary>
		public sealed class UniqueKeyRule : BOValidationRule
		{
			internal UniqueKeyRule() { }

			/// <summary>
			/// Ties the rule to Element and ResourceField, the two properties that the error report
			/// marks as invalid.
			/// </summary>
			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(PropertyIds.Element, PropertyIds.ResourceField);
			}

			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var target = (ResourceSetTableElementDetail) component;

				// Scans the parent's items one by one and skips the target itself by reference, so
				// a collection holding only the target passes. The first match ends the scan with
				// an error.
				foreach (var child in target.ParentCollection.items)
				{
					if (!ReferenceEquals(child, target) && KeyDataEquals(child.dataBuffer, target.dataBuffer))
					{
						errorInfo.Message = ExceptionMessage.Format(
							BOExceptionMessage.UniquenessViolated,
							target.ComponentDescription);

						errorInfo.InvalidProperties.Add(
							PropertyIds.Element,
							BOPropertyDescription.Element,
							target.Element);

						// Resource fields are flagged only for resource details, because fields
						// are read-only while no resource is assigned.
						if (target.Category == ResourceSetElementType.Resource)
							errorInfo.InvalidProperties.Add(
								PropertyIds.ResourceField,
								BOPropertyDescription.ResourceField,
								target.ResourceFields);

						return false;
					}
				}

				return true;
			}
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Resolves property ids in a fixed order: Element, Factor, resource field ids (plain or
		/// int-indexed), learning curve ids, then the base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Element)
					return ElementProperty.GetDescriptor();

				if (propertyId == PropertyIds.Factor)
					return FactorProperty.GetDescriptor();

				if (ResourceFieldProperty.TryGetDescriptor(propertyId, out var value))
					return value;

				if ((value = General.LearningCurveDefinition.TryGetDescriptor(propertyId)) != null)
					return value;

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Singleton descriptor behind Element, Resource and ResourceSet; it always reports the
		/// value as required.
		/// </summary>
		public sealed class ElementProperty : BOReferencePropertyDescriptor<ResourceSetTableElementDetail,
			BusinessEntity>
		{
			private static readonly ElementProperty sharedDescriptor = new ElementProperty();

			public static ElementProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ElementProperty() : base(PropertyIds.Element) { }

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			/// <summary>
			/// A missing value skips all checks. Otherwise, after base validation, the value must
			/// be a Resource or a ResourceSet or an InvalidCastException is thrown. A resource set
			/// must also belong to an element of the parent table, must not be the parent's own
			/// set, and its element must not already use the parent. For example, if table element
			/// A holds this detail and set B's element already uses A, picking B would loop from A
			/// to B to A and is rejected.
			/// </summary>
			protected override void EnsureValidValue(ResourceSetTableElementDetail component,
				BOPropertyValue<BusinessEntity> value)
			{
				if (value.IsMissing)
					return;

				base.EnsureValidValue(component, value);

				var resource = value.Value as Resource;
				var resourceSet = value.Value as ResourceSet;

				if (resource == null && resourceSet == null)
					throw new InvalidCastException();

				if (resourceSet != null)
				{
					var ownerElement = component.Parent.GetElement(resourceSet);

					if (ownerElement == null)
						throw new BOPropertyException(component, this,
							BOPropertyExceptionMessage.ResourceSet_NotInTable);

					if (ReferenceEquals(ownerElement, component.Parent))
						throw BOPropertyExceptions.InvalidValue(component, this, resourceSet,
							BOPropertyExceptionMessage.SelfReference_ResourceSetElement);

					if (ownerElement.IsUsing(component.Parent))
						throw BOPropertyExceptions.InvalidValue(component, this, resourceSet,
							BOPropertyExceptionMessage.CircularReference_ResourceSetElement);
				}
			}

			protected override BOPropertyValue<BusinessEntity> CoreGetValue(ResourceSetTableElementDetail component)
			{
				return component.dataBuffer.Element;
			}

			protected override void CoreSetValue(ResourceSetTableElementDetail component,
				BOPropertyValue<BusinessEntity> value)
			{
				// The previous resource is captured before being overwritten, because the branches
				// below depend on whether the detail was a resource before.
				var oldResource = component.dataBuffer.Resource.Source;
				// Both buffer slots are set from the one value through as casts, so at most one of
				// them ends up non-null and the other is cleared.
				var newResource = component.dataBuffer.Resource.Source = value.Value as Resource;

				component.dataBuffer.ResourceSet = value.Value as ResourceSet;

				// Assigning a resource, even one that replaces another resource, resets the fields
				// to the library's defaults for that resource and starts a new learning curve of
				// the workspace's default type. Resource field validation is invalidated so that
				// it runs again.
				if (newResource != null)
				{
					component.dataBuffer.Resource.Fields.InitializeDefaults(
						component.GetLibrary().GetResourceFieldDefaultValueProvider(newResource), null);

					component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
					component.dataBuffer.LearningCurve.InitializeNew(
						component.ParentWorkspace.SystemSettings.LearningCurveType);
				}
				else if (oldResource != null)
				{
					// Reached when moving from a resource to a set or to no value: fields and
					// curve are cleared. Moving from one set to another leaves both untouched.
					component.dataBuffer.Resource.Fields.Clear();
					component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
					component.dataBuffer.LearningCurve.Clear();
				}
			}
		}

		/// <summary>
		/// Descriptor for resource field values; the unindexed instance is shared, and indexed ones
		/// are built anew on each request.
		/// </summary>
		public sealed class ResourceFieldProperty : ResourceFieldPropertyDescriptor<ResourceSetTableElementDetail>
		{
			public static readonly BOCorePropertyId BaseId = DefaultBaseId;

			private static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);

			public static new ResourceFieldProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			public static new ResourceFieldProperty GetDescriptor(int index)
			{
				return new ResourceFieldProperty(BaseId.Indexed(index));
			}

			/// <summary>
			/// Matches only ids whose base is BaseId. An id with no index yields the shared
			/// descriptor and an int index yields a new indexed descriptor; any other index type or
			/// base returns false with null.
			/// </summary>
			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
			{
				var @base = propertyId.Base;

				if (@base == BaseId)
				{
					if (!propertyId.HasIndex)
					{
						value = sharedDescriptor;
						return true;
					}

					if (propertyId.HasIndexOfType<int>())
					{
						value = new ResourceFieldProperty(propertyId);
						return true;
					}
				}

				value = null;
				return false;
			}

			private ResourceFieldProperty(BOPropertyId id) : base(id) { }

			/// <summary>
			/// Read-only state is marked dynamic at type level and decided per component below,
			/// where fields are read-only while no resource is assigned.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(ResourceSetTableElementDetail component)
			{
				return component.dataBuffer.Resource.Source == null;
			}

			/// <summary>
			/// The descriptor's FieldIndex selects which field of the resource buffer is read or
			/// written.
			/// </summary>
			protected override BOPropertyValue<IResourceFieldStandardValue> CoreGetValue(
				ResourceSetTableElementDetail component)
			{
				return component.dataBuffer.Resource.Fields.GetValue(FieldIndex.Value).ToPropertyValue();
			}

			protected override void CoreSetValue(ResourceSetTableElementDetail component,
				BOPropertyValue<IResourceFieldStandardValue> value)
			{
				component.dataBuffer.Resource.Fields.SetValue(FieldIndex.Value, value.Value);
			}
		}

		public sealed class FactorProperty : BOResourceSetFactorPropertyDescriptor<ResourceSetTableElementDetail>
		{
			private static readonly FactorProperty sharedDescriptor = new FactorProperty();

			public static FactorProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private FactorProperty() : base(null) { }

			protected override BOPropertyValue<double> CoreGetValue(ResourceSetTableElementDetail component)
			{
				return component.dataBuffer.Factor;
			}

			protected override void CoreSetValue(ResourceSetTableElementDetail component, BOPropertyValue<double> value)
			{
				component.dataBuffer.Factor = value.Value;
			}
		}

		/// <summary>
		/// Adapter that exposes the owner's buffered learning curve to the general learning curve
		/// API; every getter and setter goes straight to the owner's buffer.
		/// </summary>
		internal class LearningCurveDefinition : General.LearningCurveDefinition
		{
			private ResourceSetTableElementDetail owner;

			internal LearningCurveDefinition(ResourceSetTableElementDetail owner)
			{
				this.owner = owner;
			}

			protected override CoreObject GetOwner()
			{
				return owner;
			}

			internal override LearningCurveDefinitionData GetData()
			{
				return owner.dataBuffer.LearningCurve;
			}

			internal override void SetDataCore(LearningCurveDefinitionData value)
			{
				owner.dataBuffer.LearningCurve = value;
			}

			internal override LearningCurveType GetCurveType()
			{
				return owner.dataBuffer.LearningCurve.CurveType;
			}

			protected override void SetCurveTypeCore(LearningCurveType value)
			{
				owner.dataBuffer.LearningCurve.CurveType = value;
			}

			internal override double GetSlope()
			{
				return owner.dataBuffer.LearningCurve.Slope;
			}

			protected override void SetSlopeCore(double value)
			{
				owner.dataBuffer.LearningCurve.Slope = value;
			}

			internal override int GetStartRefUnit()
			{
				return owner.dataBuffer.LearningCurve.StartRefUnit;
			}

			protected override void SetStartRefUnitCore(int value)
			{
				owner.dataBuffer.LearningCurve.StartRefUnit = value;
			}

			internal override int GetEndRefUnit()
			{
				return owner.dataBuffer.LearningCurve.EndRefUnit;
			}

			protected override void SetEndRefUnitCore(int value)
			{
				owner.dataBuffer.LearningCurve.EndRefUnit = value;
			}

			/// <summary>
			/// Curves apply only to resource details, so set details report the curve as
			/// unsupported.
			/// </summary>
			protected override bool IsSupportedCore()
			{
				return owner.Category == ResourceSetElementType.Resource;
			}
		}

		/// <summary>
		/// Field collection for a detail; it uses the shared unindexed field descriptor as its
		/// template.
		/// </summary>
		public sealed class ResourceFieldCollection : Core.ResourceFieldCollection<ResourceSetTableElementDetail>
		{
			internal ResourceFieldCollection(ResourceSetTableElementDetail parent) : base(parent) { }

			protected override ResourceFieldPropertyDescriptorBase<ResourceSetTableElementDetail>
				GetFieldDescriptor()
			{
				return ResourceFieldProperty.GetDescriptor();
			}
		}

		#endregion
	}
}
