/*
 * Defines the fields a resource selection can filter and report on, and how each one reads its
 * value from a source object such as a resource assignment or a rate table element. Most fields
 * pair a property descriptor with an item selector or a SelectItemFrom override that first turns
 * the source into the object owning that property. Others compute the value directly in
 * GetValueCore. The standard fields are static singletons gathered into a name-keyed buffer.
 * GetField either looks a name up in that buffer or, for the Resource category, builds a new
 * ResourceFieldField bound to a named user-defined resource field.
 */
using System;

using VALNOTEC.ProPricer.Client.Model.Core.Features;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.Selection;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model {
	[BODescriptorType(typeof(Selection<Proposal, ResourceSelectionCollection, ResourceSelection, SelectionData, SelectionDataBuffer>.BMObject.Descriptor))]
	[BMCollectionIsAutoLoadable(true)]
	public sealed class ResourceSelection: Selection<Proposal, ResourceSelectionCollection, ResourceSelection, SelectionData, SelectionDataBuffer>.BMObject {
		private ResourceSelection() {}

		/// <summary>
		/// Membership is decided by the static Fields.Contains, so the answer is the same for every
		/// ResourceSelection instance.
		/// </summary>
		internal override bool ContainsField(Field field) => Fields.Contains(field);

		/// <summary>
		/// Passes this object's ComponentContext so that a resource-category field can resolve its
		/// definition against the current proposal or library.
		/// </summary>
		internal override Field GetField(string name, Type valueType, SelectionFieldCategory category) => Fields.GetField(ComponentContext, name, valueType, category);

		new public abstract class Fields: Selection<Proposal, ResourceSelectionCollection, ResourceSelection, SelectionData, SelectionDataBuffer>.BMObject.Fields {
			#region item selectors
			/// <summary>
			/// Maps a source to the resource it refers to: an assignment goes through
			/// Info.Resource, and a rate table element uses its Resource directly; any other type
			/// is left to the base selector.
			/// </summary>
			private sealed class ResourceSelector: ItemSelector<IBaseResource> {
				public static readonly ResourceSelector Instance = new ResourceSelector();

				private ResourceSelector() {}

				public override bool CanSelectFrom(Type sourceType) => sourceType.Is<IResourceAssignment>() || sourceType.Is<IResourceRateTableElement>() || base.CanSelectFrom(sourceType);

				/// <summary>
				/// The first match whose result is non-null supplies Value. If neither interface
				/// matches, or the matched Value is null, the base selector's answer is used
				/// instead.
				/// </summary>
				public override IBaseResource SelectFrom(object source) =>
					(SelectFrom<IResourceAssignment>(source, item => item.Info.Resource) ??
					SelectFrom<IResourceRateTableElement>(source, item => item.Resource))?.Value ??
					base.SelectFrom(source);
			}

			/// <summary>
			/// Used only by the start and end date fields; it exposes an assignment's spread info
			/// so that the dates are read from that spread info and not from the assignment itself.
			/// </summary>
			private sealed class SpreadInfoSelector: ItemSelector<ResourceSpreadInfo> {
				public static readonly SpreadInfoSelector Instance = new SpreadInfoSelector();

				private SpreadInfoSelector() {}

				public override bool CanSelectFrom(Type sourceType) => sourceType.Is<IResourceAssignment>();

				public override ResourceSpreadInfo SelectFrom(object source) => SelectFrom<IResourceAssignment>(source, item => item.Spread);
			}

			/// <summary>
			/// Yields an assignment's Source only when it is a T; because of the `as` cast, an
			/// assignment whose source is another kind gives null rather than throwing. Each closed
			/// T gets its own Instance.
			/// </summary>
			private sealed class AssignmentSourceSelector<T>: ItemSelector<T> where T: class {
				public static readonly AssignmentSourceSelector<T> Instance = new AssignmentSourceSelector<T>();

				private AssignmentSourceSelector() {}

				public override bool CanSelectFrom(Type sourceType) => sourceType.Is<IResourceAssignment>();

				public override T SelectFrom(object source) => SelectFrom<IResourceAssignment>(source, item => item.Source as T);
			}
			#endregion

			#region field declarations
			#region standard fields
			/// <summary>
			/// Each standard field is a single shared instance, so field identity can be compared
			/// by reference and the same objects are collected into items below.
			/// </summary>
			public static readonly NameField Name = new NameField();
			public static readonly DescriptionField Description = new DescriptionField();
			public static readonly ClassField Class = new ClassField();
			public static readonly TypeField Type = new TypeField();
			public static readonly CalendarField AccountingCalendar = new CalendarField();
			public static readonly BurdenPoolField ResourceBurdenPool = new BurdenPoolField();
			public static readonly RateBandField ResourceRateBand = new RateBandField();
			public static readonly CurrencyField Currency = new CurrencyField();
			public static readonly SourceTypeField SourceType = new SourceTypeField();
			public static readonly ResourceIdField ResourceId = new ResourceIdField();
			public static readonly ActivityField Activity = new ActivityField();
			public static readonly FormulaField Formula = new FormulaField();
			public static readonly TravelField Travel = new TravelField();
			public static readonly MaterialField Material = new MaterialField();
			public static readonly GroupField Groups = new GroupField();
			public static readonly ResourceAllocationField ResourceAllocation = new ResourceAllocationField();
			public static readonly SpreadField Spread = new SpreadField();
			public static readonly SpreadMethodField ResourceSpreadMethod = new SpreadMethodField();
			public static readonly StartDateField StartDate = new StartDateField();
			public static readonly EndDateField EndDate = new EndDateField();
			public static readonly ScheduledRateField ScheduledRate = new ScheduledRateField();
			public static readonly DiscountField Discount = new DiscountField();
			public static readonly ResourceSetField ResourceSet = new ResourceSetField();

			/// <summary>
			/// Static initializers run in textual order, so this line must stay after every field
			/// declaration above; moved earlier, LoadItems would see those fields still null.
			/// </summary>
			private static KeyedSetBuffer<string, Field> items = General.Selection.Fields.LoadItems(typeof(Fields));
			#endregion

			#region resource fields
			/// <summary>
			/// Each call builds a new field for the given definition, passing null as the value
			/// type.
			/// </summary>
			public static ResourceFieldField GetResourceField(IComponentContext context, IResourceFieldDefinition definition) => new ResourceFieldField(context, definition, null);

			/// <summary>
			/// Builds a field that holds only the definition's name; the definition itself is
			/// looked up later through GetDefinition.
			/// </summary>
			public static ResourceFieldField GetResourceField(IComponentContext context, string definitionName, Type value) => new ResourceFieldField(context, definitionName, value);
			#endregion
			#endregion

			#region field lookup
			/// <summary>
			/// A standard field counts only if it is in the loaded set. A user-defined field counts
			/// whenever it is a ResourceFieldField, whatever definition it names.
			/// </summary>
			internal static bool Contains(Field item) => !item.UserDefined ? Algorithms.Contains<Field>(items, item) : item is ResourceFieldField;

			/// <summary>
			/// For example, category Resource with a given name returns a fresh ResourceFieldField
			/// for that definition name, while any other category looks up one of the shared
			/// standard fields by name.
			/// </summary>
			internal static Field GetField(IComponentContext context, string name, Type valueType, SelectionFieldCategory category) =>
				category == SelectionFieldCategory.Resource ? GetResourceField(context, name, valueType) : GetStandardField(name);

			private static Field GetStandardField(string name) => items[name];
			#endregion

			#region field used in queries
			#region resource fields
			#region standard resource fields
			#region string fields
			#region name
			/// <summary>
			/// Reads the resource's name through ResourceSelector, so it works for assignments,
			/// rate table elements and whatever the base selector accepts.
			/// </summary>
			public sealed class NameField: TextPropertyField<IBaseResource> {
				internal NameField(): base(BaseResourceDescriptor.NameProperty.GetDescriptor()) => itemSelector = ResourceSelector.Instance;

				public override string Description(IComponentContext context) => SelectionFieldDescription.Resource;

				public override bool ValueRequired() => true;
			}
			#endregion

			#region description
			public sealed class DescriptionField: TextPropertyField<ResourceAssignmentInfo> {
				internal DescriptionField(): base(ResourceAssignmentInfo.DescriptionProperty.GetDescriptor()) {}

				/// <summary>
				/// The concrete ResourceAssignment is tested first, then the interface; sources of
				/// any other type yield null.
				/// </summary>
				protected override ResourceAssignmentInfo SelectItemFrom(object source) =>
					source is ResourceAssignment assignment ? assignment.Info :
					(source as IResourceAssignment)?.Info;
			}
			#endregion

			#region class
			public sealed class ClassField: TextPropertyField<ResourceClass> {
				internal ClassField(): base(ResourceClass.NameProperty.GetDescriptor()) {}

				internal override string Name => PropertyIds.ResourceClass.Name;

				public override string Description(IComponentContext context) => SelectionFieldDescription.ResourceClass;

				/// <summary>
				/// Restricts the field to the two source kinds that SelectItemFrom below can
				/// resolve.
				/// </summary>
				public override bool IsSupported(Type sourceType) => sourceType.Is<IResourceAssignment>() || sourceType.Is<IResourceRateTableElement>();

				/// <summary>
				/// An assignment supplies its class through Info, while a rate table element holds
				/// it directly. If the first selector gives null, the second is tried.
				/// </summary>
				protected override ResourceClass SelectItemFrom(object source) =>
					SelectItemFrom<IResourceAssignment>(source, item => item.Info.ResourceClass) ??
					SelectItemFrom<IResourceRateTableElement>(source, item => item.ResourceClass);
			}
			#endregion

			#region type
			public sealed class TypeField: EnumPropertyField<IBaseResource, ResourceType> {
				internal TypeField(): base(BaseResourceDescriptor.TypeProperty.GetDescriptor()) => itemSelector = ResourceSelector.Instance;
			}
			#endregion

			#region calendar
			public sealed class CalendarField: TextPropertyField<AccountingCalendar> {
				internal CalendarField(): base(VALNOTEC.ProPricer.Model.AccountingCalendar.NameProperty.GetDescriptor()) {}

				internal override string Name => PropertyIds.Calendar.Name;

				/// <summary>
				/// The field is treated as undefined whenever the data model has no accounting
				/// calendar support.
				/// </summary>
				public override bool IsUndefined() => !DataModel.SupportsAccountingCalendar;

				public override bool IsSupported(Type sourceType) => sourceType.Is<IResourceAssignment>() || sourceType.Is<IResourceRateTableElement>();

				/// <summary>
				/// For assignments, the actual calendar on the info is read rather than a directly
				/// stored one.
				/// </summary>
				protected override AccountingCalendar SelectItemFrom(object source) =>
					SelectItemFrom<IResourceAssignment>(source, item => item.Info.ActualCalendar) ??
					SelectItemFrom<IResourceRateTableElement>(source, item => item.Calendar);
			}
			#endregion

			#region burden pool
			public sealed class BurdenPoolField: TextPropertyField<BurdenPool> {
				internal BurdenPoolField(): base(BurdenPool.NameProperty.GetDescriptor()) {}

				internal override string Name => PropertyIds.BurdenPool.Name;

				public override bool IsSupported(Type sourceType) => sourceType.Is<IResourceAssignment>() || sourceType.Is<IResourceRateTableElement>();

				/// <summary>
				/// As with the calendar, an assignment contributes its actual burden pool via Info.
				/// </summary>
				protected override BurdenPool SelectItemFrom(object source) =>
					SelectItemFrom<IResourceAssignment>(source, item => item.Info.ActualBurdenPool) ??
					SelectItemFrom<IResourceRateTableElement>(source, item => item.BurdenPool);
			}
			#endregion

			#region rate band
			[Feature(FeatureId.TableRateBands)]
			public sealed class RateBandField: TextPropertyField<RateBand> {
				internal RateBandField(): base(VALNOTEC.ProPricer.Model.RateBand.NameProperty.GetDescriptor()) {}

				public override bool IsUndefined() => !DataModel.SupportsRateBand;

				internal override string Name => PropertyIds.RateBand.Name;

				public override bool IsSupported(Type sourceType) => sourceType.Is<IResourceAssignment>() || sourceType.Is<IResourceRateTableElement>();

				/// <summary>
				/// An assignment reports a rate band only when its task's parent has an actual band
				/// rate table. A rate table element reports one only if it implements
				/// IRateBandProvider; otherwise the result is null.
				/// </summary>
				protected override RateBand SelectItemFrom(object source) =>
					SelectItemFrom<IResourceAssignment>(source, item => item.Task.Parent.ActualBandRateTable is null ? null : item.Info.ActualRateBand) ??
					SelectItemFrom<IResourceRateTableElement>(source, item => (item as IRateBandProvider)?.RateBand);
			}
			#endregion

			#region currency
			public sealed class CurrencyField: TextPropertyField<Currency> {
				internal CurrencyField(): base(VALNOTEC.ProPricer.Model.Currency.Properties.NameProperty.GetDescriptor()) {}

				internal override string Name => PropertyIds.Currency.Name;

				/// <summary>
				/// The currency field applies when the proposal itself uses multiple currencies, or
				/// failing that when its direct rate table exists and is multi-currency. A proposal
				/// with no direct rate table and no multi-currency setting gets false.
				/// </summary>
				public override bool IsDefined(IComponentContext context) {
					if(context.Proposal.UseMultiCurrency) return true;

					IResourceRateTable directRateTable = context.Proposal.DirectRateTable;

					return directRateTable is not null && directRateTable.MultiCurrency;
				}

				public override bool IsSupported(Type sourceType) => sourceType.Is<IResourceAssignment>() || sourceType.Is<IResourceRateTableElement>();

				protected override Currency SelectItemFrom(object source) =>
					SelectItemFrom<IResourceAssignment>(source, item => item.Info.Currency) ??
					SelectItemFrom<IResourceRateTableElement>(source, item => item.Currency);
			}
			#endregion

			#region source type
			public sealed class SourceTypeField: Field<IResourceAssignment, ResourceAssignmentSourceType> {
				internal override string Name => PropertyIds.SourceType.Name;

				public override string Description(IComponentContext context) => SelectionFieldDescription.SourceType;

				/// <summary>
				/// Reads the assignment's source type directly, with no item selector, so only
				/// IResourceAssignment items are handled.
				/// </summary>
				protected override BOPropertyValue<ResourceAssignmentSourceType> GetValueCore(IResourceAssignment item) => (BOPropertyValue<ResourceAssignmentSourceType>)item.Source.Type;
			}
			#endregion

			#region resource id
			/// <summary>
			/// The resource id is the name property of the concrete ResourceAssignment.
			/// </summary>
			public sealed class ResourceIdField: TextPropertyField<ResourceAssignment> {
				internal ResourceIdField(): base(ResourceAssignment.Properties.NameProperty.GetDescriptor()) {}

				internal override string Name => PropertyIds.ResourceId.Name;

				public override string Description(IComponentContext context) => BOPropertyDescription.ResourceId;

				public override bool ValueRequired() => true;
			}
			#endregion

			#region activity
			[Feature(FeatureId.ProposalActivitiesInput)]
			public sealed class ActivityField: TextPropertyField<Activity> {
				/// <summary>
				/// Reads the activity name from the assignment's source, so assignments not sourced
				/// from an Activity give no item.
				/// </summary>
				internal ActivityField(): base(VALNOTEC.ProPricer.Model.Activity.Properties.NameProperty.GetDescriptor()) => itemSelector = AssignmentSourceSelector<Activity>.Instance;

				internal override string Name => PropertyIds.Activity.Name;

				/// <summary>
				/// The description comes from the activity name property's own description in the
				/// current context.
				/// </summary>
				public override string Description(IComponentContext context) => (string)propertyDescriptor.GetDescription(context);

				public override bool ValueRequired() => true;
			}
			#endregion

			#region resource set
			[Feature(FeatureId.ProposalResourceSetsInput)]
			public sealed class ResourceSetField: Field<IResourceAssignment, string> {
				internal override string Name => PropertyIds.ResourceSet.Name;

				public override string Description(IComponentContext context) => SelectionFieldDescription.ResourceSet;

				public override bool ValueRequired() => true;

				/// <summary>
				/// Assignments sourced from a resource set yield the provider's title. Every other
				/// source type yields an empty string, not null.
				/// </summary>
				protected override BOPropertyValue<string> GetValueCore(IResourceAssignment item) => (BOPropertyValue<string>)(item.Source.Type == ResourceAssignmentSourceType.ResourceSet ? item.Provider.Title : "");
			}
			#endregion

			#region formula
			[Feature(FeatureId.ProposalFormulaInput)]
			public sealed class FormulaField: TextPropertyField<FormulaAssignment> {
				/// <summary>
				/// The formula name is taken from the assignment's source when that source is a
				/// FormulaAssignment.
				/// </summary>
				internal FormulaField(): base(FormulaAssignment.Properties.NameProperty.GetDescriptor()) => itemSelector = AssignmentSourceSelector<FormulaAssignment>.Instance;

				internal override string Name => PropertyIds.Formula.Name;

				public override bool ValueRequired() => true;
			}
			#endregion

			#region travel
			[Feature(FeatureId.ProposalTravelInput)]
			public sealed class TravelField: TextPropertyField<TravelAssignment> {
				/// <summary>
				/// Same pattern as the formula field, but for sources that are TravelAssignment.
				/// </summary>
				internal TravelField(): base(TravelAssignment.NameProperty.GetDescriptor()) => itemSelector = AssignmentSourceSelector<TravelAssignment>.Instance;

				internal override string Name => PropertyIds.Trips.Name;

				public override bool ValueRequired() => true;
			}
			#endregion

			#region material
			[Feature(FeatureId.ProposalMaterialInput)]
			public sealed class MaterialField: TextPropertyField<MaterialAssignment> {
				/// <summary>
				/// Same pattern again, but for sources that are MaterialAssignment.
				/// </summary>
				internal MaterialField(): base(MaterialAssignment.NameProperty.GetDescriptor()) => itemSelector = AssignmentSourceSelector<MaterialAssignment>.Instance;

				internal override string Name => PropertyIds.Material.Name;

				public override bool ValueRequired() => true;
			}
			#endregion

			#region group
			[Feature(FeatureId.ProposalCERsInput)]
			public sealed class GroupField: Field<IResourceAssignment, string> {
				internal GroupField() {}

				internal override string Name => PropertyIds.ResourceGroup.Name;

				public override string Description(IComponentContext context) => SelectionFieldDescription.ResourceGroup;

				public override bool ValueRequired() => true;

				/// <summary>
				/// Unlike the resource set field, the title here comes from the source itself, and
				/// only when the source type is Group; other assignments give an empty string.
				/// </summary>
				protected override BOPropertyValue<string> GetValueCore(IResourceAssignment item) => (BOPropertyValue<string>)(item.Source.Type == ResourceAssignmentSourceType.Group ? item.Source.Title : "");
			}
			#endregion

			#region allocation
			[Feature(FeatureId.ProposalAllocationsInput)]
			public sealed class ResourceAllocationField: Field<IResourceAssignment, string> {
				internal override string Name => PropertyIds.AllocationName.Name;

				public override string Description(IComponentContext context) => SelectionFieldDescription.AllocationName;

				public override bool ValueRequired() => true;

				/// <summary>
				/// Yields the source's title only for resource-allocation sources, and an empty
				/// string otherwise.
				/// </summary>
				protected override BOPropertyValue<string> GetValueCore(IResourceAssignment item) => (BOPropertyValue<string>)(item.Source.Type == ResourceAssignmentSourceType.ResourceAllocation ? item.Source.Title : "");
			}
			#endregion

			#region spread
			public sealed class SpreadField: Field<IResourceAssignment, string> {
				internal override string Name => PropertyIds.Curve.Name;

				/// <summary>
				/// Reports the field as not sorted.
				/// </summary>
				public override bool IsSorted() => false;

				public override bool ValueRequired() => true;

				/// <summary>
				/// A curve name takes priority. Without a curve, discrete spread methods show the
				/// SpreadMethod_None display text, and any other method shows its enum name.
				/// </summary>
				protected override BOPropertyValue<string> GetValueCore(IResourceAssignment item) {
					ResourceSpreadInfo spreadInfo = item.Spread;
					Curve curve = spreadInfo.Curve;

					return curve is not null ? (BOPropertyValue<string>)curve.Name :
						(BOPropertyValue<string>)(spreadInfo.Method.IsDiscrete() ? (string)DataEnumDisplay.SpreadMethod_None : spreadInfo.Method.ToString());
				}
			}
			#endregion

			#region spread method
			public sealed class SpreadMethodField: Field<IResourceAssignment, SpreadMethod> {
				internal override string Name => PropertyIds.SpreadMethod.Name;

				/// <summary>
				/// Exposes the raw SpreadMethod enum value, unlike SpreadField, which turns it into
				/// text.
				/// </summary>
				protected override BOPropertyValue<SpreadMethod> GetValueCore(IResourceAssignment item) => (BOPropertyValue<SpreadMethod>)item.Spread.Method;
			}
			#endregion
			#endregion

			#region date fields
			#region start date
			public sealed class StartDateField: DatePropertyField<ResourceSpreadInfo> {
				/// <summary>
				/// Uses SpreadInfoSelector so the start date is read from the assignment's spread
				/// info.
				/// </summary>
				internal StartDateField(): base(SpreadInfo.StartDateProperty.GetDescriptor(), false) => itemSelector = SpreadInfoSelector.Instance;
			}
			#endregion

			#region end date
			public sealed class EndDateField: DatePropertyField<ResourceSpreadInfo> {
				/// <summary>
				/// Built like StartDateField, but with the end date property and true as the second
				/// constructor argument.
				/// </summary>
				internal EndDateField(): base(SpreadInfo.EndDateProperty.GetDescriptor(), true) => itemSelector = SpreadInfoSelector.Instance;
			}
			#endregion
			#endregion

			#region decimal fields
			#region scheduled rate
			public sealed class ScheduledRateField: Field<IEditableResourceAssignment, string> {
				internal override string Name => PropertyIds.ScheduledRate.Name;

				/// <summary>
				/// Defined only when there is a proposal and it has a scheduled rate table; a null
				/// proposal gives false rather than failing.
				/// </summary>
				public override bool IsDefined(IComponentContext context) => context.Proposal is not null && context.Proposal.ScheduledRateTable is not null;

				/// <summary>
				/// The per-item check defers to the item's own component context, so each item is
				/// judged by the proposal it belongs to.
				/// </summary>
				public override bool IsDefined(IEditableResourceAssignment item) => IsDefined(item.ComponentContext);

				/// <summary>
				/// The scheduled rate's name is turned into a string value through
				/// GetNameOrDefault.
				/// </summary>
				protected override BOPropertyValue<string> GetValueCore(IEditableResourceAssignment item) => (BOPropertyValue<string>)item.ScheduledRate.GetNameOrDefault();
			}
			#endregion

			#region discount
			public sealed class DiscountField: Field<IEditableResourceAssignment, double> {
				internal override string Name => PropertyIds.Discount.Name;

				/// <summary>
				/// Values are shown to six decimal places in every context.
				/// </summary>
				public override int? Decimals(IComponentContext context) => 6;

				public override bool IsDefined(IComponentContext context) => context.Proposal is not null && context.Proposal.ScheduledRateTable is not null;

				/// <summary>
				/// Besides the context check, an item must actually have a scheduled rate before
				/// its discount counts as defined.
				/// </summary>
				public override bool IsDefined(IEditableResourceAssignment item) => IsDefined(item.ComponentContext) && item.ScheduledRate is not null;

				/// <summary>
				/// Reports the assignment's ActualDiscount as a double.
				/// </summary>
				protected override BOPropertyValue<double> GetValueCore(IEditableResourceAssignment item) => (BOPropertyValue<double>)item.ActualDiscount;
			}
			#endregion
			#endregion
			#endregion

			#region resource fields
			/// <summary>
			/// Binds a selection field to one user-defined resource field definition and reads its
			/// value from an assignment's Info.
			/// </summary>
			public sealed class ResourceFieldField: General.Selection.ResourceFieldField<ResourceAssignmentInfo> {
				public ResourceFieldField(IComponentContext context, IResourceFieldDefinition definition, Type valueType): base(context, definition, valueType) {}

				public ResourceFieldField(IComponentContext context, string definitionName, Type valueType): base(context, definitionName, valueType) {}

				/// <summary>
				/// The definition name doubles as the field's description.
				/// </summary>
				public override string Description(IComponentContext context) => definitionName;

				/// <summary>
				/// The proposal's definitions are searched first. If the proposal is null or has no
				/// such name, the library's definitions are searched. The result is null when
				/// neither source provides the definition.
				/// </summary>
				protected override IResourceFieldDefinition GetDefinition(IComponentContext context) =>
					(IResourceFieldDefinition)context.Proposal?.ResourceFieldDefinitions.Find(definitionName) ??
					context.Library?.ResourceFieldDefinitions.Find(definitionName);

				/// <summary>
				/// A ResourceFieldDefinition maps to ResourceFieldProperty, and any other
				/// definition to PrpResourceFieldProperty; both are indexed by the definition's
				/// position. This relies on every definition also implementing IPositionProvider.
				/// </summary>
				protected override IBOPropertyDescriptor<IResourceFieldStandardValue> GetPropertyDescriptor(IResourceFieldDefinition definition) =>
					definition is ResourceFieldDefinition ?
						ResourceAssignmentInfo.ResourceFieldProperty.GetDescriptor(((IPositionProvider)definition).Position) :
						ResourceAssignmentInfo.PrpResourceFieldProperty.GetDescriptor(((IPositionProvider)definition).Position);

				public override bool IsSupported(Type sourceType) => sourceType.Is<IResourceAssignment>();

				/// <summary>
				/// Only assignments supply values, through their Info object, matching the
				/// IsSupported check above.
				/// </summary>
				protected override ResourceAssignmentInfo SelectItemFrom(object source) => SelectItemFrom<IResourceAssignment>(source, item => item.Info);
			}
			#endregion
			#endregion
			#endregion
		}
	}
}
