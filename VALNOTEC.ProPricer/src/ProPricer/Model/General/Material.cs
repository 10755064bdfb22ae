/*
 * Defines the abstract material entity, whose property values live in a MaterialDataBuffer reached
 * through the component's data buffer. Each property is a singleton descriptor that reads and
 * writes one buffer field, and the nested Descriptor maps property ids to those descriptors. An
 * Assembly-type material without the Override flag is calculable: its currency and unit cost are
 * refreshed through UpdateUnitCostInfo before being read, and its cost source becomes read-only.
 * Changing MakeBuy or Resource also resets dependent data (escalation rate, resource fields) and
 * invalidates their validation. A generic static helper maps a cost source entity type to its
 * MaterialCostSourceType.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// Represents an abstract base class for materials that can be used on <see cref="T:VALNOTEC.ProPricer.Model.General.Assembly">Assemblies</see>.
	/// </summary>
	public abstract class Material : BusinessEntity
	{

		#region Inner Types

		/// <summary>
		/// Flags that choose which parts of a material's data are loaded; AssociatedCosts maps to
		/// the core Detail flag.
		/// </summary>
		internal new abstract class DataFlags : BusinessEntity.DataFlags
		{
			#region Constructors

			protected DataFlags()
			{
			}

			#endregion

			#region Constants

			internal const CoreDataFlags ResourceFields = CoreDataFlags.ResourceFields;
			internal const CoreDataFlags CustomFields = CoreDataFlags.CustomFields;
			internal const CoreDataFlags AssociatedCosts = CoreDataFlags.Detail;
			internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
			/// <summary>
			/// All and Default hold the same five flags but are declared separately, so editing one
			/// leaves the other unchanged.
			/// </summary>
			internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.ResourceFields | CoreDataFlags.AccessTags | CoreDataFlags.Detail | CoreDataFlags.CustomFields;
			internal const CoreDataFlags Default = CoreDataFlags.Master | CoreDataFlags.ResourceFields | CoreDataFlags.AccessTags | CoreDataFlags.Detail | CoreDataFlags.CustomFields;

			#endregion

		}

		#endregion

		#region Constructors

		internal Material()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Every descriptor below goes through this cast to reach the material's buffer; if the
		/// component holds a different buffer type, the cast throws InvalidCastException. Hides the
		/// BusinessEntity version via new.
		/// </summary>
		internal static new MaterialDataBuffer GetDataBuffer(IMaterial target)
		{
			return (MaterialDataBuffer)target.Component.DataBuffer;
		}

		/// <summary>
		/// True only when both conditions hold: an Assembly with Override set gives false, so it is
		/// handled like a plain material (unit cost required, cost source editable).
		/// </summary>
		static bool IsCalculableAssembly(IMaterial target)
		{
			return target.Type == MaterialType.Assembly && !GetDataBuffer(target).Override;
		}

		/// <summary>
		/// Answers locally where it can and asks the server only as a last resort.
		/// </summary>
		static bool HasCostSources(IMaterial target)
		{
			// A non-empty local collection settles the answer without any server round trip.
			if (target.CostSources.Count != 0)
				return true;

			// is always empty for unsaved materials
			if (!target.IsPersistent() || (target.CostSources.Quotes.IsLoaded() && target.CostSources.PurchaseOrders.IsLoaded() && target.CostSources.OtherCosts.IsLoaded()))
				return false;

			// Reached only for a persisted material with at least one of the quotes, purchase
			// orders or other costs not yet loaded, so the local count may be incomplete; the
			// server is asked by the material's Id.
			return target.Component.DataManager.ExecuteServerCommand(new ServerCommand.HasCostSources(target.Id)).Value;
		}

		#endregion

		#region Internal

		/// <summary>
		/// Concrete material types supply the library that owns them.
		/// </summary>
		internal abstract MaterialLibrary ParentEntity { get; }

		#endregion

		#region Properties

		/// <summary>
		/// Contains <see cref="T:BOPropertyDescriptor">property descriptors</see> for <see cref="T:VALNOTEC.ProPricer.Model.General.Material">Material</see> entities.
		/// </summary>
		public abstract new class Properties : BusinessObject.Properties
		{
			#region Constructors

			internal Properties()
			{
			}

			#endregion

			#region Name
			
			/// <summary>
			/// Each descriptor class has a private constructor and hands out one static instance,
			/// so every caller shares the same descriptor object.
			/// </summary>
			public sealed class NameProperty : BONamePropertyDescriptor<IMaterial>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static NameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private NameProperty()
				{
				}

				/// <summary>
				/// Fixed at 255 regardless of context.
				/// </summary>
				protected override int CoreGetMaxLength(IComponentContext context)
				{
					// the Width for the Material Name must allow the name of an assembly to be up to 255 characters
					return 255;
				}

				protected override BOPropertyValue<string> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).Name;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<string> value)
				{
					GetDataBuffer(component).Name = value.Value;
				}

				/// <summary>
				/// A static field initializer, so the instance exists before GetDescriptor first
				/// reads it.
				/// </summary>
				static readonly NameProperty sharedDescriptor = new NameProperty();
			}

			#endregion

			#region Description

			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<IMaterial>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static DescriptionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private DescriptionProperty()
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).Description;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<string> value)
				{
					GetDataBuffer(component).Description = value.Value;
				}

				static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
			}
			
			#endregion

			#region Currency

			/// <summary>
			/// Stored currency for plain materials; for calculable assemblies the value is
			/// recalculated on read.
			/// </summary>
			public sealed class CurrencyProperty : BOMaterialCurrencyPropertyDescriptor<IMaterial>
			{
				#region Constructors
				
				[System.Diagnostics.DebuggerStepThrough]
				public static CurrencyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CurrencyProperty() : base(null)
				{
				}
				#endregion

				#region Methods
				
				/// <summary>
				/// The context-level answer is marked dynamic; the IMaterial overload below decides
				/// for each material.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(true);
				}

				protected override bool  CoreIsCalculable(IMaterial component)
				{
					return IsCalculableAssembly(component);
				}

				protected override BOPropertyValue<Currency> CoreGetValue(IMaterial component)
				{
					// Uses the Assembly's own IsCalculable check, not IsCalculableAssembly, to
					// choose between the recalculated and the stored value.
					Assembly assembly = component as Assembly;
					if (assembly != null && assembly.IsCalculable())
					{
						return GetCalculableValue(assembly);
					}

					return base.CoreGetValue(component);
				}

				protected override Currency GetActualValueCore(IMaterial component)
				{
					Assembly assembly = component as Assembly;
					if (assembly != null && assembly.IsCalculable())
					{
						return GetCalculableValue(assembly);
					}

					return base.GetActualValueCore(component);
				}

				/// <summary>
				/// UpdateUnitCostInfo runs first so the currency read from the buffer reflects the
				/// recalculation rather than whatever was last stored.
				/// </summary>
				Currency GetCalculableValue(Assembly component)
				{
					component.UpdateUnitCostInfo();

					return component.DataBuffer.Currency;
				}

				/// <summary>
				/// Returns the stored buffer value with no recalculation.
				/// </summary>
				protected override Currency GetValueCore(IMaterial component)
				{
					return GetDataBuffer(component).Currency;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<Currency> value)
				{
					GetDataBuffer(component).Currency = value.Value;
				}

				#endregion

				static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();
			}

			#endregion

			#region UnitCost

			public sealed class UnitCostProperty : BOUnitCostPropertyDescriptor<IMaterial>
			{
				public static UnitCostProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private UnitCostProperty() : base(null)
				{
				}

				/// <summary>
				/// Marked dynamic at context level; the per-material overload below gives the
				/// actual answer.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(false);
				}

				/// <summary>
				/// Only a calculable assembly whose recalculated currency comes back null counts as
				/// undefined; plain materials and overridden assemblies always return false.
				/// </summary>
				protected override bool  CoreIsUndefined(IMaterial component)
				{
					Assembly a = component as Assembly;
					if (a != null && a.IsCalculable())
					{
						a.UpdateUnitCostInfo();

						if (a.DataBuffer.Currency == null)
						{
							return true;
						}
					}

					return false;
				}

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(true);
				}

				/// <summary>
				/// Required exactly when not calculable: a plain material must carry a unit cost,
				/// while a calculable assembly gets one from recalculation.
				/// </summary>
				protected override bool  CoreIsRequired(IMaterial component)
				{
					return !CoreIsCalculable(component);
				}

				protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(true);
				}

				protected override bool  CoreIsCalculable(IMaterial component)
				{
					return IsCalculableAssembly(component);
				}

				/// <summary>
				/// Calculable assemblies are refreshed before the buffer is read, so the returned
				/// cost matches the current components; others return the stored value.
				/// </summary>
				protected override BOPropertyValue<double> CoreGetValue(IMaterial component)
				{
					Assembly a = component as Assembly;
					if (a != null && a.IsCalculable())
					{
						a.UpdateUnitCostInfo();
					}

					return GetDataBuffer(component).UnitCost.Value;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<double> value)
				{
					GetDataBuffer(component).UnitCost = value.Value;
				}

				static readonly UnitCostProperty sharedDescriptor = new UnitCostProperty();
			}

			#endregion

			#region Cost Source

			/// <summary>
			/// Free-text cost source, limited to 255 characters and locked for calculable
			/// assemblies.
			/// </summary>
			public sealed class CostSourceProperty : BOPlainTextPropertyDescriptor<IMaterial>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static CostSourceProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CostSourceProperty() : base(PropertyIds.CostSource)
				{
				}

				protected override int CoreGetMaxLength(IComponentContext context)
				{
					return 255;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(true);
				}

				/// <summary>
				/// Read-only whenever the material is a non-overridden assembly.
				/// </summary>
				protected override bool  CoreIsReadOnly(IMaterial component)
				{
					return IsCalculableAssembly(component);
				}

				protected override BOPropertyValue<string> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).CostSource;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<string> value)
				{
					GetDataBuffer(component).CostSource = value.Value;
				}

				static readonly CostSourceProperty sharedDescriptor = new CostSourceProperty();
			}

			#endregion

			#region Comments

			public sealed class CommentsProperty : BOCommentsPropertyDescriptor<IMaterial>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static CommentsProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CommentsProperty()
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).Comments;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<string> value)
				{
					GetDataBuffer(component).Comments = value.Value;
				}

				static readonly CommentsProperty sharedDescriptor = new CommentsProperty();
			}

			#endregion

			#region Make Buy

			/// <summary>
			/// Make/Buy choice; this value controls whether an escalation rate is allowed.
			/// </summary>
			public sealed class MakeBuyProperty : BOEnumPropertyDescriptor<IMaterial, MakeBuy>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static MakeBuyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private MakeBuyProperty() : base(PropertyIds.MakeBuy)
				{
				}

				/// <summary>
				/// After the base checks, any value other than Buy is rejected while the material
				/// has cost sources; this may trigger the server query in HasCostSources.
				/// </summary>
				protected override void EnsureValidValue(IMaterial component, BOPropertyValue<MakeBuy> value)
				{
					base.EnsureValidValue(component, value);

					if (value.Value != MakeBuy.Buy && HasCostSources(component))
					{
						string message = ExceptionMessage.Format(BOPropertyExceptionMessage.InvalidValue_MakeBuy, GetDescription(component));
						throw BOPropertyExceptions.InvalidValue(component, this, value.ToObject(), message, false);
					}
				}

				protected override BOPropertyValue<MakeBuy> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).MakeBuy;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<MakeBuy> value)
				{
					MaterialDataBuffer buffer = GetDataBuffer(component);
					buffer.MakeBuy = value.Value;

					// Switching to Make clears the escalation rate, matching
					// EscalationRateProperty being read-only for Make, and revalidates that
					// property; the check on non-null skips the work when nothing is set.
					if (buffer.MakeBuy == MakeBuy.Make && buffer.EscalationRate != null)
					{
						buffer.EscalationRate = null;
						component.Component.ValidationManager.Invalidate(PropertyIds.EscalationRate);
					}
				}

				static readonly MakeBuyProperty sharedDescriptor = new MakeBuyProperty();
			}

			#endregion

			#region Inventory Qty

			/// <summary>
			/// Required quantity of zero or more, with no upper bound and decimal places taken from
			/// the workspace system settings.
			/// </summary>
			public sealed class InventoryQtyProperty : BODecimalPropertyDescriptor<IMaterial>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static InventoryQtyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private InventoryQtyProperty() : base(PropertyIds.InventoryQty)
				{
				}

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override int? CoreGetPrecision(IComponentContext context)
				{
					return context.Workspace.SystemSettings.MaterialQtyPrecision;
				}

				protected override ValueRange<double> CoreGetRange(IComponentContext context)
				{
					// Lower bound 0 is included and the null maximum leaves the range open above.
					return Range(0, null, RangeBounds.Inclusive);
				}

				protected override BOPropertyValue<double> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).InventoryQty;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<double> value)
				{
					GetDataBuffer(component).InventoryQty = value.Value;
				}

				static readonly InventoryQtyProperty sharedDescriptor = new InventoryQtyProperty();
			}

			#endregion

			#region Mfg Yield Factor

			/// <summary>
			/// Required yield factor with six decimal places.
			/// </summary>
			public sealed class MfgYieldFactorProperty : BODecimalPropertyDescriptor<IMaterial>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static MfgYieldFactorProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private MfgYieldFactorProperty() : base(PropertyIds.MfgYieldFactor)
				{
				}

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override int? CoreGetPrecision(IComponentContext context)
				{
					return 6;
				}

				protected override ValueRange<double> CoreGetRange(IComponentContext context)
				{
					// IncludeMax keeps 1 but excludes 0: 0.95 or 1 pass, 0 fails.
					return Range(0, 1, RangeBounds.IncludeMax);
				}

				protected override BOPropertyValue<double> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).MfgYieldFactor;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<double> value)
				{
					GetDataBuffer(component).MfgYieldFactor = value.Value;
				}

				static readonly MfgYieldFactorProperty sharedDescriptor = new MfgYieldFactorProperty();
			}

			#endregion

			#region Destructive Eval Qty

			/// <summary>
			/// Same rules as inventory quantity: required, zero or more, precision from system
			/// settings.
			/// </summary>
			public sealed class DestructiveEvalQtyProperty : BODecimalPropertyDescriptor<IMaterial>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static DestructiveEvalQtyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private DestructiveEvalQtyProperty() : base(PropertyIds.DestructiveEvalQty)
				{
				}

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override int? CoreGetPrecision(IComponentContext context)
				{
					return context.Workspace.SystemSettings.MaterialQtyPrecision;
				}

				protected override ValueRange<double> CoreGetRange(IComponentContext context)
				{
					return Range(0, null, RangeBounds.Inclusive);
				}

				protected override BOPropertyValue<double> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).DestructiveEvalQty;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<double> value)
				{
					GetDataBuffer(component).DestructiveEvalQty = value.Value;
				}

				static readonly DestructiveEvalQtyProperty sharedDescriptor = new DestructiveEvalQtyProperty();
			}

			#endregion

			#region Resource

			/// <summary>
			/// Reference to the material's Resource; setting it also rebuilds the resource field
			/// values.
			/// </summary>
			public sealed class ResourceProperty : BOReferencePropertyDescriptor<IMaterial, Resource>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static ResourceProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private ResourceProperty() : base(PropertyIds.Resource)
				{
				}

				protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
				{
					return BOPropertyDescription.MaterialResource.Value;
				}

				protected override BOPropertyValue<Resource> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).Resource.Source;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<Resource> value)
				{
					// Taken by reference so the writes below change the buffer's own field rather
					// than a copy.
					ref ResourceIdentityBuffer resourceIdentityBuffer = ref GetDataBuffer(component).Resource;
					resourceIdentityBuffer.Source = value.Value;

					// Clearing the resource empties every resource field; assigning one fills the
					// fields with defaults from the library's provider for that resource. Both
					// branches invalidate all resource field properties via BaseId.
					if (value.IsEmpty)
					{
						resourceIdentityBuffer.Fields.Clear();
						component.Component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
					}
					else
					{
						resourceIdentityBuffer.Fields.InitializeDefaults(component.GetLibrary().GetResourceFieldDefaultValueProvider(value.Value));
						component.Component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
					}
				}

				static readonly ResourceProperty sharedDescriptor = new ResourceProperty();
			}

			#endregion

			#region Escalation Rate

			/// <summary>
			/// Escalation rate, chosen from the parent's escalation rate table.
			/// </summary>
			public sealed class EscalationRateProperty : BOReferencePropertyDescriptor<IMaterial, EscalationRateTableElement>
			{
				
				[System.Diagnostics.DebuggerStepThrough]
				public static EscalationRateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private EscalationRateProperty() : base(PropertyIds.EscalationRate)
				{
				}

				protected override BOPropertyValue<EscalationRateTableElement> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).EscalationRate;
				}

				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(false);
				}

				/// <summary>
				/// Undefined whenever the parent has no escalation rate table.
				/// </summary>
				protected override bool CoreIsUndefined(IMaterial component)
				{
					return component.Parent.EscalationRateTable == null;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(true);
				}

				/// <summary>
				/// Locked for Make materials; MakeBuyProperty clears the value when switching to
				/// Make.
				/// </summary>
				protected override bool CoreIsReadOnly(IMaterial component)
				{
					return GetDataBuffer(component).MakeBuy == MakeBuy.Make;
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<EscalationRateTableElement> value)
				{
					GetDataBuffer(component).EscalationRate = value.Value;
				}

				/// <summary>
				/// Null is always accepted; a non-null value must be an element of the parent's
				/// escalation rate table, otherwise a BOPropertyException is thrown.
				/// </summary>
				protected override void EnsureValidValue(IMaterial component, BOPropertyValue<EscalationRateTableElement> value)
				{
					base.EnsureValidValue(component, value);

					if (value.Value != null)
					{
						if (!component.Parent.EscalationRateTable.Elements.Contains(value.Value))
						{
							throw new BOPropertyException(component, this, BOPropertyExceptionMessage.EscalationRateTableNonExistingElement);
						}
					}
				}

				static readonly EscalationRateProperty sharedDescriptor = new EscalationRateProperty();
			}

			#endregion

			#region Custom Fields

			/// <summary>
			/// Binds custom field descriptors to the buffer's CustomFields; Descriptor finds them
			/// through the generic CustomFieldPropertyDescriptor lookup.
			/// </summary>
			public sealed class CustomFieldProperty : MaterialFieldPropertyDescriptor<CustomFieldProperty, IMaterial>
			{
				#region Constructors

				private CustomFieldProperty(BOPropertyId id) : base(id)
				{
				}

				#endregion

				#region Methods

				/// <summary>
				/// Every custom field of the material shares this one buffer collection.
				/// </summary>
				internal override CustomFieldCollectionBuffer CoreGetValueBuffer(IMaterial component)
				{
					return GetDataBuffer(component).CustomFields;
				}

				#endregion

			}

			#endregion

			#region Resource Fields

			/// <summary>
			/// One shared unindexed descriptor plus separate indexed descriptors, one per resource
			/// field position.
			/// </summary>
			public sealed class ResourceFieldProperty : ResourceFieldPropertyDescriptor<IMaterial>
			{
				#region Constructors

				[System.Diagnostics.DebuggerStepThrough]
				public static ResourceFieldProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				/// <summary>
				/// Creates a new descriptor on every call; indexed descriptors are not cached.
				/// </summary>
				[System.Diagnostics.DebuggerStepThrough]
				public static ResourceFieldProperty GetDescriptor(int index)
				{
					return new ResourceFieldProperty(BaseId.Indexed(index));
				}

				/// <summary>
				/// Matches only ids whose base is BaseId: no index gives the shared descriptor, an
				/// int index gives a new one (BaseId indexed by 3 gives a descriptor for field 3),
				/// and any other index type or base id gives false and null.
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
				{
				}

				#endregion

				#region BaseId

				/// <summary>
				/// Also used by ResourceProperty to invalidate all resource fields at once.
				/// </summary>
				public static readonly BOCorePropertyId BaseId = DefaultBaseId;

				#endregion

				#region Methods

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic<bool>(true);
				}

				/// <summary>
				/// Resource fields cannot be edited while no resource is assigned.
				/// </summary>
				protected override bool CoreIsReadOnly(IMaterial component)
				{
					return GetDataBuffer(component).Resource.Source == null;
				}

				/// <summary>
				/// Reads the field at this descriptor's index from the resource buffer.
				/// </summary>
				protected override BOPropertyValue<IResourceFieldStandardValue> CoreGetValue(IMaterial component)
				{
					return GetDataBuffer(component).Resource.Fields.GetValue(FieldIndex.Value).ToPropertyValue();
				}

				protected override void CoreSetValue(IMaterial component, BOPropertyValue<IResourceFieldStandardValue> value)
				{
					GetDataBuffer(component).Resource.Fields.SetValue(FieldIndex.Value, value.Value);
				}

				#endregion

				static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);
			}

			#endregion

		}

		#endregion

		#region Descriptor

		/// <summary>
		/// Resolves a property id by checking the fixed material ids first, then resource field
		/// ids, then custom field ids, and finally the base descriptor.
		/// </summary>
		internal new class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
				{
					return Properties.NameProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.Description)
				{
					return Properties.DescriptionProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.Currency)
				{
					return Properties.CurrencyProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.UnitCost)
				{
					return Properties.UnitCostProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.CostSource)
				{
					return Properties.CostSourceProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.Comments)
				{
					return Properties.CommentsProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.MakeBuy)
				{
					return Properties.MakeBuyProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.InventoryQty)
				{
					return Properties.InventoryQtyProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.MfgYieldFactor)
				{
					return Properties.MfgYieldFactorProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.DestructiveEvalQty)
				{
					return Properties.DestructiveEvalQtyProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.Resource)
				{
					return Properties.ResourceProperty.GetDescriptor();
				}
				else if (propertyId == PropertyIds.EscalationRate)
				{
					return Properties.EscalationRateProperty.GetDescriptor();
				}
				else
				{
					// Resource fields are tried before custom fields; an id neither accepts falls
					// through to the base lookup.
					IBOPropertyDescriptor descriptor;
					if (Properties.ResourceFieldProperty.TryGetDescriptor(propertyId, out descriptor))
					{
						return descriptor;
					}

					if (CustomFieldPropertyDescriptor<Properties.CustomFieldProperty, IMaterial>.TryGetDescriptor(propertyId, out descriptor))
					{
						return descriptor;
					}
				}

			    return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Rules
		
		/// <summary>
		/// Provides a collectin of validation rules that apply to <see cref="T:VALNOTEC.ProPricer.Model.General.Material">Material</see> objects.
		/// </summary>
		public abstract class Rules
		{
			#region Constructors

			internal Rules()
			{
			}

			#endregion
			
			#region Methods

			/// <summary>
			/// Returns the shared static array itself, not a copy.
			/// </summary>
			internal static BOValidationRule[] GetRules()
			{
				return rules;
			}

			#endregion

			#region Fields

			/// <summary>
			/// Name must be present and must pass the unique-name check; the scope of uniqueness
			/// belongs to BOUniqueNameRule.
			/// </summary>
			static readonly BOValidationRule[] rules = new BOValidationRule[]
				{
                    new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
                    new BOUniqueNameRule(Properties.NameProperty.GetDescriptor())
				};

			#endregion
		}

		#endregion

		#region ResourceFields

		/// <summary>
		/// Represents a collection of <see cref="T:VALNOTEC.ProPricer.Model.General.Material">Material</see> resource field values.
		/// </summary>
		public sealed class ResourceFieldCollection : Core.ResourceFieldCollection<IMaterial>
		{
			#region Constructors

			/// <summary>
			/// Field values for one material, addressed through the resource field descriptor.
			/// </summary>
			internal ResourceFieldCollection(IMaterial parent) : base(parent)
			{
			}

			#endregion

			#region Methods

			/// <summary>
			/// Hands the base collection the shared unindexed resource field descriptor.
			/// </summary>
			protected override ResourceFieldPropertyDescriptorBase<IMaterial> GetFieldDescriptor()
			{
			    return Properties.ResourceFieldProperty.GetDescriptor();
			}

			#endregion
		}

		#endregion
	}

	#region MaterialCostSourceEntityDescriptor

	/// <summary>
	/// The static constructor runs once for each closed generic type, so EntityType is computed
	/// once per TEntity.
	/// </summary>
	static class MaterialCostSourceEntityDescriptor<TEntity> where TEntity : BusinessEntity, IMaterialCostSource
	{
		#region Constructors

		static MaterialCostSourceEntityDescriptor()
		{
			// Exact type comparison: Quote maps to Quote, PurchaseOrder to PO, and any other type,
			// including a subclass of either, to Other.
			var entityType = typeof (TEntity);

			if (entityType == typeof (Quote))
			{
				EntityType = MaterialCostSourceType.Quote;
			}
			else if (entityType == typeof(PurchaseOrder))
			{
				EntityType = MaterialCostSourceType.PO;
			}
			else
			{
				EntityType = MaterialCostSourceType.Other;
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Set only by the static constructor and read-only afterwards.
		/// </summary>
		public static readonly MaterialCostSourceType EntityType;

		#endregion
	}

	#endregion
}
