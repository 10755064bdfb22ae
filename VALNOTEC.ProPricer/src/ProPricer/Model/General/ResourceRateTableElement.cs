/*
 * Holds the shared behaviour of resource rate table elements: reaching their data buffers,
 * server-side usage checks that guard changes to currency, rate type and rate band, property
 * descriptors, and validation rules. Every descriptor reads and writes through GetDataBuffer, so
 * the values live in the element's ResourceRateTableElementDataBuffer. The Ensure/Can helpers
 * check usage only for persistent elements; for those they build a usage-info object whose
 * constructor loads its result at once through LoadSynchronized. Setting Resource on a new element
 * can also fill in its rate type from the base rate table or the resource, and then invalidates
 * the RateType validation.
 */
#nullable enable

namespace VALNOTEC.ProPricer.Model.General
{
	using Data = VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using DataBuffers = VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.General.Rules;

	#region Entity

	public abstract partial class ResourceRateTableElement :
		BusinessEntity
	{
		internal ResourceRateTableElement() // only accesible from BO classes
		{ }

		#region ResourceRateTableElementDataBuffer

		/// <summary>
		/// Casts the component's current buffer to the element-specific buffer type; a buffer of
		/// any other type makes the cast throw InvalidCastException.
		/// </summary>
		internal static DataBuffers.ResourceRateTableElementDataBuffer GetDataBuffer(IResourceRateTableElement target)
		{
			return (DataBuffers.ResourceRateTableElementDataBuffer)target.Component.DataBuffer;
		}

		/// <summary>
		/// Reads the buffer kept by the edit context as the original, the values from before the
		/// current edit, rather than the live buffer.
		/// </summary>
		internal static DataBuffers.ResourceRateTableElementDataBuffer GetOriginalDataBuffer(IResourceRateTableElement target)
		{
			return (DataBuffers.ResourceRateTableElementDataBuffer)target.Component.EditContext.OriginalDataBuffer;
		}

		#endregion

		/// <summary>
		/// Elements that are not yet persistent skip the check, so a new element can take any
		/// currency without querying the server.
		/// </summary>
		internal static void EnsureCanSwitchToCurrency(IResourceRateTableElement component, Currency/*?*/ value)
		{
			if (component.IsPersistent())
				ObjectUsageInfo.EnsureNoUsage(new CurrencyUsageInfo((BusinessEntity)component, value));
		}

		/// <summary>
		/// Non-throwing counterpart of EnsureCanSwitchToCurrency; the short-circuit means the usage
		/// query is created and run only when the element is persistent.
		/// </summary>
		internal static bool CanSwitchToCurrency(IResourceRateTableElement component, Currency/*?*/ value)
		{
			return !component.IsPersistent() || !ObjectUsageInfo.AnyUsage(new CurrencyUsageInfo((BusinessEntity)component, value));
		}

		/// <summary>
		/// Usage query keyed by the element id, an optional proposal and the target currency;
		/// GetDetailInfo derives a per-proposal query for the same currency.
		/// </summary>
		private sealed class CurrencyUsageInfo : ServerObjectUsageInfo
		{
			private readonly Currency/*?*/ currency;

			public CurrencyUsageInfo(BusinessEntity target, Currency/*?*/ currency)
				: this(target, currency, null)
			{ }

			private CurrencyUsageInfo(BusinessEntity target, Currency/*?*/ currency, Proposal proposal)
				: base(target, proposal)
			{
				// The currency is stored before LoadSynchronized runs, so GetCommand sees it if it
				// is called during loading.
				this.currency = currency;
				LoadSynchronized();
			}

			internal override Data.Core.ServerCommand.ObjectUsageFunction GetCommand()
			{
				return
					new Data.Core.ServerCommand.ResourceRateTableElement_CurrencyUsageInfo(
						Target.Id,
						Proposal == null ? (Data.EntityId?)null : Proposal.Id,
						currency.Id);
			}

			internal override ObjectUsageInfo GetDetailInfo(Proposal proposal)
			{
				return new CurrencyUsageInfo(Target, currency, proposal);
			}
		}

		internal static void EnsureCanSwitchToRateTypeCost(IResourceRateTableElement component)
		{
			// The check runs only when the element is persistent and its rate currency differs
			// from the library currency; if the element already uses the library currency,
			// switching to cost needs no server query.
			if (component.IsPersistent() && component.RateCurrency != component.GetLibrary().Currency)
				ObjectUsageInfo.EnsureNoUsage(new CanSetCostTypeUsageInfo((BusinessEntity)component));
		}

		internal static bool CanSwitchToRateTypeCost(IResourceRateTableElement component)
		{
			// Returns true for non-persistent elements; for persistent ones it asks the server
			// without comparing currencies first.
			return !component.IsPersistent() || !ObjectUsageInfo.AnyUsage(new CanSetCostTypeUsageInfo((BusinessEntity)component));
		}

		private sealed class CanSetCostTypeUsageInfo : ServerObjectUsageInfo
		{
			public CanSetCostTypeUsageInfo(BusinessEntity target)
				: base(target, null)
			{
				LoadSynchronized();
			}

			internal override Data.Core.ServerCommand.ObjectUsageFunction GetCommand()
			{
				return new Data.Core.ServerCommand.ResourceRateTableElement_CanSetCostTypeUsageInfo(Target.Id);
			}
		}

		internal static void EnsureCanSwitchFromHours(IResourceRateTableElement component)
		{
			if (component.IsPersistent())
				ObjectUsageInfo.EnsureNoUsage(new CanSwitchFromHoursUsageInfo((BusinessEntity)component));
		}

		private sealed class CanSwitchFromHoursUsageInfo : ServerObjectUsageInfo
		{
			public CanSwitchFromHoursUsageInfo(BusinessEntity target)
				: base(target, null)
			{
				LoadSynchronized();
			}

			internal override Data.Core.ServerCommand.ObjectUsageFunction GetCommand()
			{
				return new Data.Core.ServerCommand.ResourceRateTableElement_CanSwitchFromHoursUsageInfo(Target.Id);
			}
		}

		/// <summary>
		/// A null new rate band is passed on and sent to the server as a null id.
		/// </summary>
		internal static void EnsureCanSwitchRateBand(IResourceRateTableElement component, RateBand/*?*/ newValue)
		{
			if (component.IsPersistent())
				ObjectUsageInfo.EnsureNoUsage(new CanSwitchRateBandUsageInfo((BusinessEntity)component, newValue));
		}

		private sealed class CanSwitchRateBandUsageInfo : ServerObjectUsageInfo
		{
			private readonly RateBand/*?*/ newValue;

			public CanSwitchRateBandUsageInfo(BusinessEntity target, RateBand/*?*/ newValue)
				: base(target, null)
			{
				this.newValue = newValue;
				LoadSynchronized();
			}

			internal override Data.Core.ServerCommand.ObjectUsageFunction GetCommand()
			{
				return new Data.Core.ServerCommand.ResourceRateTableElement_CanSwitchRateUsageBandInfo(Target.Id, newValue == null ? (Data.EntityId?)null : newValue.Id);
			}
		}

		#region Inner types
		#region DataFlags

		internal abstract new class DataFlags :
			BusinessEntity.DataFlags
		{
			/// <summary>
			/// Data flags naming the buffer sections: DefaultResourceFields covers resource fields
			/// only, All adds the master data.
			/// </summary>
			internal const Data.Core.CoreDataFlags DefaultResourceFields = Data.Core.CoreDataFlags.ResourceFields;

			internal const Data.Core.CoreDataFlags All = Data.Core.CoreDataFlags.Master | Data.Core.CoreDataFlags.ResourceFields;

			internal DataFlags() { }
		}

		#endregion

		#region Descriptor

		internal abstract class Descriptor : BODescriptor
		{
			/// <summary>
			/// Resolves ids in order: the four fixed reference properties, then the default
			/// resource field id with or without an index, and only then the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor/*?*/ GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Resource)
					return Properties.ResourceProperty.GetDescriptor();

				if (propertyId == PropertyIds.ResourceClass)
					return Properties.ResourceClassProperty.GetDescriptor();

				if (propertyId == PropertyIds.BurdenPool)
					return Properties.BurdenPoolProperty.GetDescriptor();

				if (propertyId == PropertyIds.Calendar)
					return Properties.CalendarProperty.GetDescriptor();

				if (Properties.DefaultResourceFieldProperty.TryGetDescriptor(propertyId, out var value))
					return value;

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Properties

		public abstract new class Properties :
			BusinessObject.Properties
		{
			internal Properties() { }

			public sealed class ResourceProperty :
				BOResourcePropertyDescriptor<IResourceRateTableElement>
			{
				// Instance Members

				private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();
				public static ResourceProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				// Construction

				private ResourceProperty() : base(PropertyIds.Resource) { }

				// Methods

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext/*?*/ context)
				{
					return true;
				}

				protected override BOPropertyValue<Resource/*?*/> CoreGetValue(IResourceRateTableElement component)
				{
					return GetDataBuffer(component).Resource;
				}

				/// <summary>
				/// The entity must not be in use before its resource may change; after the base
				/// checks, an element of a table with a base rate table must name a resource found
				/// among that base table's elements, unless it is a multi-base association.
				/// </summary>
				protected override void EnsureValidValue(IResourceRateTableElement component, BOPropertyValue<Resource/*?*/> value)
				{
					((BusinessEntity)component).EnsureIsNotUsed();

					base.EnsureValidValue(component, value);

					var baseRateTable = component.Parent.BaseRateTable;
					if (baseRateTable != null && !(component is IMultiBaseResourceRateTableElementAssociation) &&
						baseRateTable.Elements.Find(value.Value) == null)
						throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.Resource_NotInBaseRateTable, false);
				}

				protected override void CoreSetValue(IResourceRateTableElement component, BOPropertyValue<Resource/*?*/> value)
				{
					var buffer = GetDataBuffer(component);
					buffer.Resource = value.Value;

					// Rate type is filled in only for a new element whose buffered rate type is
					// still Undefined and whose RateType property is not undefined; an existing
					// element keeps its rate type.
					if (component.IsNew() && buffer.RateType == Data.RateType.Undefined)
					{
						if (!((IBusinessObject)component)[PropertyIds.RateType].IsUndefined)
						{
							var baseRateTable = component.Parent.BaseRateTable;
							// Takes the rate type of the matching base-table element when a base
							// table applies, otherwise the resource's DefaultRateType.
							buffer.RateType =
								baseRateTable != null && !(component is IMultiBaseResourceRateTableElementAssociation) ? VALNOTEC.Core.Optional.Value(baseRateTable.Elements.Find(buffer.Resource)).RateType : buffer.Resource.DefaultRateType;

							((IBusinessObject)component).Component.ValidationManager.Invalidate(PropertyIds.RateType);
						}
					}
				}
			}

			public sealed class ResourceClassProperty :
				BOReferencePropertyDescriptor<IResourceRateTableElement, ResourceClass/*?*/>
			{
				// Instance Members

				private static readonly ResourceClassProperty sharedDescriptor = new ResourceClassProperty();
				public static ResourceClassProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				// Construction

				private ResourceClassProperty() : base(PropertyIds.ResourceClass) { }

				// Methods

				protected override bool CoreSupportsActualValue()
				{
					return true;
				}

				protected override BOPropertyValue<ResourceClass/*?*/> CoreGetActualValue(IResourceRateTableElement component)
				{
					var buf = GetDataBuffer(component);
					// The actual class is the element's own class if set, else the resource's
					// class, and null when neither the class nor the resource is set.
					return buf.ResourceClass ?? (buf.Resource == null ? null : buf.Resource.ResourceClass);
				}

				protected override BOPropertyValue<ResourceClass/*?*/> CoreGetValue(IResourceRateTableElement component)
				{
					return GetDataBuffer(component).ResourceClass;
				}

				protected override void CoreSetValue(IResourceRateTableElement component, BOPropertyValue<ResourceClass/*?*/> value)
				{
					GetDataBuffer(component).ResourceClass = value.Value;
				}
			}

			public sealed class BurdenPoolProperty :
				BOReferencePropertyDescriptor<IResourceRateTableElement, BurdenPool/*?*/>
			{
				// Instance Members

				private static readonly BurdenPoolProperty sharedDescriptor = new BurdenPoolProperty();
				public static BurdenPoolProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				// Construction

				private BurdenPoolProperty() : base(PropertyIds.BurdenPool) { }

				// Methods

				protected override BOPropertyValue<BurdenPool/*?*/> CoreGetValue(IResourceRateTableElement component)
				{
					return GetDataBuffer(component).BurdenPool;
				}

				protected override void EnsureValidValue(IResourceRateTableElement component, BOPropertyValue<BurdenPool/*?*/> value)
				{
					base.EnsureValidValue(component, value);
					// An empty burden pool is accepted; any other value must appear among the
					// elements of the parent's burden rate table.
					if (value.IsEmpty)
						return;

					if (component.Parent.BurdenRateTable.Elements.Find(value.Value) == null)
						throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.BurdenPool_NotInRateTable, false);
				}

				protected override void CoreSetValue(IResourceRateTableElement component, BOPropertyValue<BurdenPool/*?*/> value)
				{
					GetDataBuffer(component).BurdenPool = value.Value;
				}
			}

			public sealed class CalendarProperty :
				BOCalendarPropertyDescriptor<IResourceRateTableElement>
			{
				// Instance Members

				private static readonly CalendarProperty sharedDescriptor = new CalendarProperty();
				public static CalendarProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				// Construction

				private CalendarProperty() : base(PropertyIds.Calendar) { }

				// Methods

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext/*?*/ context)
				{
					// Marks read-only as dynamic for the context, so the per-component overload
					// below gives the answer.
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(IResourceRateTableElement component)
				{
					// The calendar can be edited only when a resource is set and the rate type is
					// Hours; for example, a Cost element with a resource stays read-only.
					if (component.Resource == null || component.RateType != Data.RateType.Hours)
						return true;

					return false;
				}

				protected override BOPropertyValue<AccountingCalendar/*?*/> CoreGetValue(IResourceRateTableElement component)
				{
					return GetDataBuffer(component).Calendar;
				}

				protected override void CoreSetValue(IResourceRateTableElement component, BOPropertyValue<AccountingCalendar/*?*/> value)
				{
					GetDataBuffer(component).Calendar = value.Value;
				}

				protected override bool CoreSupportsActualValue()
				{
					return true;
				}

				protected override BOPropertyValue<AccountingCalendar> CoreGetActualValue(IResourceRateTableElement component)
				{
					// For any rate type other than Hours the actual calendar is null; for Hours
					// the element's own calendar wins, else the resource's calendar.
					var actualValue = component.RateType != Data.RateType.Hours ? 
						null :
						(GetDataBuffer(component).Calendar ?? component.Resource.Calendar);

					return actualValue;
				}
			}

			public sealed class DefaultResourceFieldProperty :
				ResourceFieldPropertyDescriptor<IResourceRateTableElement>
			{
				// Instance Members

				public static readonly BOCorePropertyId BaseId = PropertyIds.DefaultResourceField;

				/// <summary>
				/// One shared descriptor serves the unindexed id; each indexed request builds a new
				/// descriptor for that index.
				/// </summary>
				private static readonly DefaultResourceFieldProperty sharedDescriptor = new DefaultResourceFieldProperty(BaseId);
				public static DefaultResourceFieldProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				public static DefaultResourceFieldProperty GetDescriptor(int index)
				{
					return new DefaultResourceFieldProperty(BaseId.Indexed(index));
				}

				internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
				{
					// Matches on the base id: no index gives the shared descriptor, an int index
					// gives a new indexed descriptor, and any other index type fails with a null
					// value.
					if (propertyId.Base == BaseId)
					{
						if (!propertyId.HasIndex)
						{
							value = sharedDescriptor;
							return true;
						}

						if (propertyId.HasIndexOfType<int>())
						{
							value = new DefaultResourceFieldProperty(propertyId);
							return true;
						}
					}

					value = null;
					return false;
				}

				// Construction

				private DefaultResourceFieldProperty(BOPropertyId id) : base(id) { }

				// Methods

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext/*?*/ context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(IResourceRateTableElement component)
				{
					// Default resource fields stay read-only until the element has a resource.
					return GetDataBuffer(component).Resource == null;
				}

				/// <summary>
				/// Returning by ref lets the caller work on the field stored in the data buffer
				/// itself.
				/// </summary>
				internal override ref DataBuffers.ResourceFieldCollectionBuffer GetBuffer(IResourceRateTableElement component)
				{
					return ref GetDataBuffer(component).DefaultResourceFields;
				}

				protected override bool CoreSupportsActualValue()
				{
					return true;
				}

				protected override BOPropertyValue<IResourceFieldStandardValue/*?*/> CoreGetActualValue(IResourceRateTableElement component)
				{
					var buf = GetDataBuffer(component);
					// FieldIndex comes from the property id, so this reads the field at the
					// descriptor's own index.
					var fieldIndex = FieldIndex.Value;
					var value = buf.DefaultResourceFields.GetValue(fieldIndex);
					// When the element stores no value for the field, the library's default
					// provider for the element's resource supplies it.
					if (value == null)
						value = component.ParentLibrary.GetResourceFieldDefaultValueProvider(buf.Resource).GetDefaultResourceFieldValue(fieldIndex);
					return BOPropertyValue.ToPropertyValue(value);
				}
			}
		}

		#endregion

		#region DefaultResourceFieldCollection

		/// <summary>
		/// Collection view of the default resource fields, using the unindexed descriptor as the
		/// template for its fields.
		/// </summary>
		public sealed class DefaultResourceFieldCollection :
			ResourceFieldCollection<IResourceRateTableElement>
		{
			internal DefaultResourceFieldCollection(IResourceRateTableElement parent) : base(parent) { }

			protected override ResourceFieldPropertyDescriptorBase<IResourceRateTableElement> GetFieldDescriptor()
			{
				return ResourceRateTableElement.Properties.DefaultResourceFieldProperty.GetDescriptor();
			}
		}

		#endregion

		#region Rules

		public abstract class Rules
		{
			internal Rules() { }

			/// <summary>
			/// Rules shared by all elements: Resource must be present, and it is treated as a
			/// unique key, so two elements with the same resource fail validation.
			/// </summary>
			private static readonly BOValidationRule[] rules =
			{
				new BORequiredPropertyRule(Properties.ResourceProperty.GetDescriptor()),
				new BOUniqueKeyRule<Resource>(Properties.ResourceProperty.GetDescriptor())
			};
			internal static BOValidationRule[] GetRules()
			{
				return rules;
			}

			public sealed class RateTypeRequiredRule :
				BORequiredPropertyRule
			{
				internal RateTypeRequiredRule(IBOEnumPropertyDescriptor<Data.RateType> property)
					: base(property)
				{ }

				private IBOEnumPropertyDescriptor<Data.RateType> property { get { return (IBOEnumPropertyDescriptor<Data.RateType>)sf; } }

				/// <summary>
				/// Passes when the property is not required; otherwise the value must be present
				/// and not Undefined, because a plain presence check would accept Undefined as a
				/// real rate type.
				/// </summary>
				protected override bool IsValid(BusinessObject component)
				{
					if (!sf.IsRequired(component)) return true;
					var value = property.GetPropertyValue(component);
					return value.HasValue && (value.Value != Data.RateType.Undefined);
				}
			}
		}

		#endregion
		#endregion
	}

	#endregion
}
