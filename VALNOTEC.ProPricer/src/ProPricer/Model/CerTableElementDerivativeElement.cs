/*
 * Represents one derivative element of a CER table element, identified by a resource plus its
 * resource-field rules, with a default factor and an optional own factor. UpdateContent loads a
 * DTO into the data buffer by resolving stored ids against the parent library, and PushContent
 * writes the buffer back as ids. Public properties read and write the buffer only through shared
 * static property descriptors, so setter side effects such as resetting resource fields always
 * run. The nested Descriptor maps property ids to those descriptors. Validation requires a
 * resource and a default factor and rejects a sibling with equal key data.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;


namespace VALNOTEC.ProPricer.Model {
	/// <summary>
	/// The attribute binds the class to the nested Descriptor, through which property ids are
	/// resolved to the descriptors declared below.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	public sealed class CerTableElementDerivativeElement : ChildEntity<CerTableElement, CerTableElementDerivativeElementCollection, CerTableElementDerivativeElement, CerTableElementData.DerivativeElement, CerTableElementDataBuffer.DerivativeElement, BOEditContext<CerTableElementDataBuffer.DerivativeElement>>.BMObject {


		/// <summary>
		/// Private, so no code outside this class can construct an instance directly.
		/// </summary>
		private CerTableElementDerivativeElement () {
		}


		#region Overrides


		protected override string GetComponentTitle () {
			// The title follows the referenced resource's name, so it changes whenever Resource is
			// reassigned.
			return Resource.GetNameOrDefault();
		}


		protected override void UpdateContent (CerTableElementData.DerivativeElement source) {
			// The DTO stores only the resource id; the live object comes from the parent library,
			// and Id.Value expects the id to be present.
			dataBuffer.Resource = ParentLibrary.Resources.Resolve (source.Resource.Id.Value);
			// Field values and their rules arrive in two separate DTO parts and are merged into
			// the one buffer under the ResourceFields flags.
			dataBuffer.ResourceFields.UpdateContent(source.Resource.Fields.Data, source.Rules, CoreDataFlags.ResourceFields);
			dataBuffer.DefaultFactor = source.DefaultFactor;
			// A missing factor id clears the buffer's factor.
			if (source.FactorId.HasValue) {
				dataBuffer.Factor = ParentLibrary.Factors.Resolve (source.FactorId.Value);
			} else {
				dataBuffer.Factor = null;
			}
		}


		/// <summary>
		/// Mirror of UpdateContent: objects are written back as ids, and reading Resource.Id relies
		/// on the buffer holding a resource, which the required rule below demands.
		/// </summary>
		protected override void PushContent (ref CerTableElementData.DerivativeElement target) {
			target.Resource.Id = dataBuffer.Resource.Id;
			dataBuffer.ResourceFields.PushContent(ref target.Resource.Fields.Data, ref target.Rules, CoreDataFlags.ResourceFields);
			target.DefaultFactor = dataBuffer.DefaultFactor;
			// With no own factor, FactorId is cleared in the target, so the element falls
			// back to the parent's factor.
			if (dataBuffer.Factor != null) {
				target.FactorId = dataBuffer.Factor.Id;
			} else {
				target.FactorId = null;
			}
		}


		/// <summary>
		/// Key data is compared the same way the uniqueness rule compares it; Factor is compared by
		/// reference.
		/// </summary>
		protected override bool DataEquals (CerTableElementDataBuffer.DerivativeElement x, CerTableElementDataBuffer.DerivativeElement y) {
			return x.KeyDataEquals(y) && x.DefaultFactor == y.DefaultFactor && x.Factor == y.Factor;
		}


		protected override BOValidationRule[] GetValidationRules () {
			return rules;
		}


		#endregion


		#region Properties


		public Resource Resource {
			// Going through the descriptor instead of the buffer means assigning a resource also
			// reinitializes the field rules and invalidates their validation.
			get => ResourceProperty.GetDescriptor().GetValue(this);
			set => ResourceProperty.GetDescriptor().SetValue(this, value);
		}


		/// <summary>
		/// Created lazily on first access and then reused.
		/// </summary>
		ResourceFieldsRules resourceFields;

		public ResourceFieldsRules ResourceFields {
			get {
				// The wrapper is created under the same scope and accessibility check that guard
				// the other reads.
				using (this.OpenSynchronizationScope()) {
					EnsureIsAccessible();
					return resourceFields ?? (resourceFields = new ResourceFieldsRules(this));
				}
			}
		}

		public double DefaultFactor {
			get => DefaultFactorProperty.GetDescriptor().GetValue (this);
			set => DefaultFactorProperty.GetDescriptor().SetValue (this, value);
		}



		public Factor Factor {
			get => FactorProperty.GetDescriptor().GetValue (this);
			set => FactorProperty.GetDescriptor().SetValue (this, value);
		}


		/// <summary>
		/// Falls back to the parent's factor: with Factor null and the parent's factor F, this
		/// returns F; with its own factor G set, it returns G.
		/// </summary>
		public Factor ActualFactor {
			get => Factor ?? Parent.Factor;
		}


		#endregion


		#region Tools


		private sealed class Descriptor : BODescriptor {

			/// <summary>
			/// Fixed ids are checked first, then resource-field ids (plain or int-indexed), and
			/// anything else goes to the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor (BOPropertyId propertyId) {
				if (propertyId == PropertyIds.Resource) {
					return ResourceProperty.GetDescriptor();
				} else if (propertyId == PropertyIds.DefaultFactor) {
					return DefaultFactorProperty.GetDescriptor();
				} else if (propertyId == PropertyIds.Factor) {
					return FactorProperty.GetDescriptor();
				} else if (ResourceFieldProperty.TryGetDescriptor(propertyId, out var result)) {
					return result;
				} else {
					return base.GetPropertyDescriptor(propertyId);
				}
			}

		}


		#endregion


		#region Validation Rules


		/// <summary>
		/// One static array is shared by all instances and returned as-is by GetValidationRules.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[] {
			new BORequiredPropertyRule(ResourceProperty.GetDescriptor()),
			new BORequiredPropertyRule(DefaultFactorProperty.GetDescriptor()),
			new UniqueKeyRule(),
		};


		public sealed class UniqueKeyRule : BOValidationRule {

			internal UniqueKeyRule () {
			}

			protected override bool CoreIsDependentOf (BOPropertyId propertyId) {
				// The rule is re-evaluated whenever the resource or any resource field changes,
				// since both form the key.
				return propertyId.IsAnyOf(PropertyIds.Resource, PropertyIds.ResourceField);
			}

			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo) {
				var item = (CerTableElementDerivativeElement) component;
				// Linear scan over the siblings; when two elements share key data, each one fails
				// on finding the other, so both are flagged.
				foreach (var another in item.ParentCollection.items) {
					if (another != item && another.DataBuffer.KeyDataEquals(item.DataBuffer)) {
						errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.UniquenessViolated, component.ComponentDescription);
						// Both key parts are marked invalid, because either one can be changed to
						// remove the clash.
						errorInfo.InvalidProperties.Add(PropertyIds.Resource, BOPropertyDescription.Resource, item.Resource);
						errorInfo.InvalidProperties.Add(PropertyIds.ResourceField, BOPropertyDescription.ResourceField, item.ResourceFields);
						return false;
					}
				}
				return true;
			}

		}


		#endregion


		#region Properties


		public sealed class ResourceProperty : BOReferencePropertyDescriptor<CerTableElementDerivativeElement, Resource> {

			public static ResourceProperty GetDescriptor () => sharedDescriptor;


			private ResourceProperty () : base(PropertyIds.Resource) {
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired (IComponentContext context) {
				// Always required, whatever the context.
				return true;
			}

			protected override BOPropertyValue<Resource> CoreGetValue (CerTableElementDerivativeElement component) {
				return component.dataBuffer.Resource;
			}


			protected override void CoreSetValue (CerTableElementDerivativeElement component, BOPropertyValue<Resource> value) {
				component.dataBuffer.Resource = value.Value;
				// A new resource resets the field rules to that resource's library defaults, while
				// null clears them. Either way the field validation is invalidated, because the
				// values and the read-only state have changed.
				if (value.Value != null) {
					component.dataBuffer.ResourceFields.InitializeDefaults(component.GetLibrary().GetResourceFieldDefaultValueProvider(value.Value), null);
					component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
				} else {
					component.dataBuffer.ResourceFields.Clear();
					component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
				}
			}

			private static readonly ResourceProperty sharedDescriptor = new ResourceProperty ();

		}


		public sealed class ResourceFieldProperty : ResourceFieldValueRulePropertyDescriptor<CerTableElementDerivativeElement> {

			public static readonly BOCorePropertyId BaseId = DefaultBaseId;

			public static ResourceFieldProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// Indexed descriptors are built fresh on each call; only the unindexed one is shared.
			/// </summary>
			public static ResourceFieldProperty GetDescriptor(int index) => new ResourceFieldProperty(BaseId.Indexed(index));

			private static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);

			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value) {
				// An id with the right base but a non-int index falls through and returns false.
				if (propertyId.Base == BaseId) {
					if (!propertyId.HasIndex) {
						value = sharedDescriptor;
						return true;
					} else if (propertyId.HasIndexOfType<int>()) {
						value = new ResourceFieldProperty(propertyId);
						return true;
					}
				}
				value = null;
				return false;
			}

			private ResourceFieldProperty (BOPropertyId id) : base(id) {
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly (IComponentContext context) {
				// Marks read-only as dynamic, so the per-component overload below decides it.
				return BOPropertyAttribute.Dynamic(true);
			}


			protected override bool CoreIsReadOnly (CerTableElementDerivativeElement component) {
				// Fields stay read-only until a resource is chosen, because their defaults depend
				// on it.
				return component.dataBuffer.Resource == null;
			}

			internal override ResourceFieldsRuleBuffer CoreGetValueBuffer (CerTableElementDerivativeElement component) {
				return component.dataBuffer.ResourceFields;
			}
		}

		public sealed class DefaultFactorProperty : BOResourceGroupDefaultFactorPropertyDescriptor<CerTableElementDerivativeElement> {

			public static DefaultFactorProperty GetDescriptor () => sharedDescriptor;


			private DefaultFactorProperty () : base(null) {
			}

			protected override BOPropertyValue<double> CoreGetValue (CerTableElementDerivativeElement component) {
				return component.dataBuffer.DefaultFactor;
			}


			protected override void CoreSetValue (CerTableElementDerivativeElement component, BOPropertyValue<double> value) {
				component.dataBuffer.DefaultFactor = value.Value;
			}

			private static readonly DefaultFactorProperty sharedDescriptor = new DefaultFactorProperty ();

		}


		public sealed class FactorProperty : BOReferencePropertyDescriptor<CerTableElementDerivativeElement, Factor> {

			public static FactorProperty GetDescriptor () => sharedDescriptor;


			private FactorProperty () : base(PropertyIds.Factor) {
			}

			protected override BOPropertyValue<Factor> CoreGetValue (CerTableElementDerivativeElement component) {
				return component.dataBuffer.Factor;
			}


			protected override void CoreSetValue (CerTableElementDerivativeElement component, BOPropertyValue<Factor> value) {
				// No side effects here; null leaves the element using the parent's factor through
				// ActualFactor.
				component.dataBuffer.Factor = value.Value;
			}

			private static readonly FactorProperty sharedDescriptor = new FactorProperty ();

		}


		#endregion


		#region Nested Types


		public sealed class ResourceFieldsRules : ResourceFieldsRules<CerTableElementDerivativeElement> {

			internal ResourceFieldsRules(CerTableElementDerivativeElement parent) : base(parent) {
			}

			/// <summary>
			/// Routes field-rule access for this wrapper through the shared ResourceFieldProperty
			/// descriptor.
			/// </summary>
			protected override ResourceFieldValueRulePropertyDescriptorBase<CerTableElementDerivativeElement> GetFieldDescriptor() {
				return ResourceFieldProperty.GetDescriptor();
			}
		}


		#endregion
	}

}
