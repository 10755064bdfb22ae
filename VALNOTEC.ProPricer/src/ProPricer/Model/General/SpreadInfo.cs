/*
 * Models how an amount is spread across timescaled periods for an owning container. The spread is
 * either a master definition (method, curve, period, amount and precision) that is expanded into
 * per-period values, or a set of discrete per-period amounts. Public accessors go through shared
 * property descriptors, which answer undefined, read-only and calculable queries and put the
 * spread into edit mode before a write. Reads and writes use either the edit-context copy or the
 * committed Original buffer. GetBuffer first runs Recalc, and EnsureValidPeriods also runs
 * RebuildPeriods. Actuals and fiscal-year factors are optional features that subclasses switch on
 * through Supports* overrides and the matching *Core hooks.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Handlers;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
using VALNOTEC.Core.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Data = VALNOTEC.ProPricer.Data;
using Data_Core_DTO = VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.General
{
	public abstract partial class SpreadInfo : IBOComponent, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider, ITimescaledPeriodProvider, IPeriodProvider, IEnumerable<KeyValuePair<TimeFrame, double>>
    {
		/// <summary>
		/// Set once in the constructor. Supplies the component, parent proposal, constraining
		/// period and editing state that almost every member here depends on.
		/// </summary>
		protected readonly ISpreadContainer owner;

        /// <summary>
        /// Non-null only while an edit is in progress, and holds the cloned working buffer plus the
        /// AddAmount flag. A non-null context alone is not enough: IsEditing also requires the
        /// owner to be editing and the spread to be neither calculable nor read-only.
        /// </summary>
        internal abstract SpreadEditContext EditContext { get; set; }

		/// <summary>
		/// The committed buffer. Buffer falls back to it whenever IsEditing is false, so anything
		/// written here outside edit mode changes committed state directly.
		/// </summary>
		internal abstract SpreadBuffer Original { get; }

		/// <summary>
		/// Used to reset the buffer precision when edit mode starts, when a discrete result is
		/// produced and before a non-editing amount write. AmountProperty and PeriodAmountProperty
		/// treat a negative result as "no precision".
		/// </summary>
		protected abstract int GetDefaultPrecision();

		internal SpreadInfo(ISpreadContainer owner) {
			this.owner = owner;
		}


		public ISpreadContainer Owner {
			get { return owner; }
		}

		/// <summary>
		/// Hidden from the debugger. Forwards to the owner's component, so descriptors and
		/// synchronization act on the container's core object rather than on this spread.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		CoreObject IBOComponent.Component {
			get { return Owner.Component; }
		}

		/// <summary>
		/// Every synchronized operation here locks through the owner's component, so a spread and
		/// its container share one scope.
		/// </summary>
		protected Workspace.SynchronizationScope OpenSynchronizationScope() {
			return Owner.Component.OpenSynchronizationScope();
		}

		/// <summary>
		/// Opens the scope and then checks accessibility. If the check throws, the scope is exited
		/// before rethrowing, so a failed check never leaves the lock held. On success, the caller
		/// owns the scope and must dispose it.
		/// </summary>
		protected Workspace.SynchronizationScope OpenAccessibleScope() {
			var scope = OpenSynchronizationScope();
			try {
				this.EnsureIsAccessible();
			}
			catch {
				scope.Exit();
				throw;
			}
			return scope;
		}

		/// <summary>
		/// Maps a property id to its shared descriptor singleton. Any unmatched id falls through to
		/// PeriodAmountProperty, which accepts the base Amount id with or without a TimeFrame
		/// index. Null is returned when nothing matches.
		/// </summary>
		internal static IBOPropertyDescriptor TryGetDescriptor(BOPropertyId propertyId) {
			if (propertyId == PropertyIds.Curve) {
				return CurveProperty.GetDescriptor();
			}
			else if (propertyId == PropertyIds.SpreadMethod) {
				return MethodProperty.GetDescriptor();
			}
			else if (propertyId == PropertyIds.StartDate) {
				return StartDateProperty.GetDescriptor();
			}
			else if (propertyId == PropertyIds.EndDate) {
				return EndDateProperty.GetDescriptor();
			}
			else if (propertyId == PropertyIds.SpreadAmount) {
				return AmountProperty.GetDescriptor();
			}
			else if (propertyId == PropertyIds.Decimals) {
				return PrecisionProperty.GetDescriptor();
			}
			else {
				PeriodAmountProperty.TryGetDescriptor(propertyId, out var descriptor);
				return descriptor;
			}
		}


		/// <summary>
		/// The descriptors in this class share one pattern. Answers for a context without a
		/// component are fixed dynamic values, and per-component answers delegate to SpreadInfo. A
		/// write request only makes sure the spread is in edit mode before the descriptor base
		/// handles the value.
		/// </summary>
		public sealed class CurveProperty : BOReferencePropertyDescriptor<SpreadInfo, Curve> {
			public static CurveProperty GetDescriptor() {
				return sharedDescriptor;
			}

			private CurveProperty() : base(PropertyIds.Curve) { }

			/// <summary>
			/// Treats the property source as an ISpreadContainer and returns its spread. Any other
			/// source fails the cast with InvalidCastException.
			/// </summary>
			protected override SpreadInfo CoreGetActualComponent(IBOComponent source) {
				return ((ISpreadContainer)source).Spread;
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsUndefined(SpreadInfo component) {
				return component.IsUndefinedCore();
			}

			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsCalculable(SpreadInfo component) {
				return component.IsCalculable(this);
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(SpreadInfo component) {
				return component.IsReadOnly(this);
			}

			/// <summary>
			/// Reads through GetBuffer, so a calculable spread is recalculated first, and during an
			/// edit the edit copy is read rather than Original.
			/// </summary>
			protected override BOPropertyValue<Curve> CoreGetValue(SpreadInfo component) {
				return component.GetBuffer().Curve;
			}

			/// <summary>
			/// Entering edit mode first means later GetBuffer calls return the edit-context clone,
			/// not the committed buffer.
			/// </summary>
			protected override void OnSetValueRequest(SpreadInfo component, BOPropertyValue<Curve> value) {
				component.EnterEditMode();
			}

			private static readonly CurveProperty sharedDescriptor = new CurveProperty();
		}


		/// <summary>
		/// Descriptor for the spread method. Choosing a discrete method starts a discrete edit
		/// instead of a plain edit.
		/// </summary>
		public sealed class MethodProperty : BOEnumPropertyDescriptor<SpreadInfo, SpreadMethod> {
			public static MethodProperty GetDescriptor() {
				return sharedDescriptor;
			}


			/// <summary>
			/// Lets callers ask in advance whether loading methods will pass EnsureValidValue for
			/// this component.
			/// </summary>
			public bool SupportsLoadingMethods(SpreadInfo component) {
				return component.SupportsLoadingMethods();
			}


			private MethodProperty() : base(PropertyIds.SpreadMethod) { }

			protected override SpreadInfo CoreGetActualComponent(IBOComponent source) {
				return ((ISpreadContainer)source).Spread;
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsUndefined(SpreadInfo component) {
				return component.IsUndefinedCore();
			}

			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsCalculable(SpreadInfo component) {
				return component.IsCalculable(this);
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(SpreadInfo component) {
				return component.IsReadOnly(this);
			}

			protected override BOPropertyValue<SpreadMethod> CoreGetValue(SpreadInfo component) {
				return component.GetBuffer().Method;
			}

			/// <summary>
			/// Base validation runs first. A loading method is then rejected with an InvalidValue
			/// exception when the subclass returns false from SupportsLoadingMethods.
			/// </summary>
			protected override void EnsureValidValue(SpreadInfo component, BOPropertyValue<SpreadMethod> value) {
				base.EnsureValidValue(component, value);
				if(!component.SupportsLoadingMethods() && value.Value.IsLoading()) {
					throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.InvalidValue);
				}
			}

			/// <summary>
			/// A discrete method means per-period amounts are edited directly, so BeginDiscreteEdit
			/// is used. Every other method only needs the edit copy from EnterEditMode.
			/// </summary>
			protected override void OnSetValueRequest(SpreadInfo component, BOPropertyValue<SpreadMethod> value) {
				if(value.Value.IsDiscrete()) {
					component.BeginDiscreteEdit();
				}
				else {
					component.EnterEditMode();
				}
			}

			private static readonly MethodProperty sharedDescriptor = new MethodProperty();
		}


		/// <summary>
		/// Descriptor for the master amount. It carries the Additive attribute so readers can tell
		/// whether an entered amount is added to the existing total.
		/// </summary>
		public sealed class AmountProperty : BODecimalPropertyDescriptor<SpreadInfo> {
			public static AmountProperty GetDescriptor() {
				return sharedDescriptor;
			}

			private AmountProperty() : base(PropertyIds.SpreadAmount) { }

			protected override SpreadInfo CoreGetActualComponent(IBOComponent source) {
				return ((ISpreadContainer)source).Spread;
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsUndefined(SpreadInfo component) {
				// Unlike the other master descriptors, this calls IsUndefined rather than
				// IsUndefinedCore. That call also reports an inaccessible owner as undefined and
				// opens its own synchronization scope.
				return !component.SupportsDistribution() || component.IsUndefined();
			}

			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsCalculable(SpreadInfo component) {
				return component.IsCalculable(this);
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(SpreadInfo component) {
				return component.IsReadOnly(this);
			}

			/// <summary>
			/// Display precision comes from DefaultPrecision, which opens an accessible scope.
			/// Input precision comes from the buffer's own Precision, so the two can differ during
			/// an edit.
			/// </summary>
			protected override int? CoreGetPrecision(SpreadInfo component) {
				return ConvertPrecision(component.DefaultPrecision);
			}

			/// <summary>
			/// Maps a negative precision to null, meaning unspecified. For example, -1 gives null
			/// and 2 gives 2.
			/// </summary>
			private static int? ConvertPrecision(int precision) {
				if (precision < 0) {
					return null;
				}
				return precision;
			}

			protected override int? CoreGetInputPrecision(SpreadInfo component) {
				return ConvertPrecision(component.GetBuffer().Precision);
			}

			/// <summary>
			/// Overridden with an empty body, so the base class adjustment of the source value is
			/// not applied to spread amounts.
			/// </summary>
			protected override void AdjustSourceValue(SpreadInfo component, ref BOPropertyValue<double> value) { }

			/// <summary>
			/// The stored amount is wrapped as a property value, and its Additive attribute mirrors
			/// AddAmount, which is false outside edit mode.
			/// </summary>
			protected override BOPropertyValue<double> CoreGetValue(SpreadInfo component) {
				var value = component.GetBuffer().Amount.ToPropertyValue();
				value.Attributes.Additive = component.AddAmount;
				return value;
			}

			protected override void OnSetValueRequest(SpreadInfo component, BOPropertyValue<double> value) {
				component.EnterEditMode();
			}

			/// <summary>
			/// When attribute collections are compared, only Additive counts. Differences in any
			/// other attribute do not make two amount values unequal.
			/// </summary>
			protected override bool SupportedAttributesEquals(BOPropertyValueAttributeCollection x, BOPropertyValueAttributeCollection y) {
				return x.Additive == y.Additive;
			}

			/// <summary>
			/// Outside edit mode, the buffer precision is reset to the default before base
			/// preprocessing. Rounding of the incoming value therefore follows the default rather
			/// than a stale stored precision.
			/// </summary>
			protected override void PreProcessValue(SpreadInfo component, ref BOPropertyValue<double> value) {
				if (!component.IsEditing()) {
					component.GetBuffer().Precision = component.GetDefaultPrecision();
				}
				base.PreProcessValue(component, ref value);
			}

			private static readonly AmountProperty sharedDescriptor = new AmountProperty();
		}


		/// <summary>
		/// Descriptor for the number of decimals, required and limited to 0 through 15 inclusive.
		/// </summary>
		public sealed class PrecisionProperty : BOIntegerPropertyDescriptor<SpreadInfo, int> {
			public static PrecisionProperty GetDescriptor() {
				return sharedDescriptor;
			}

			private PrecisionProperty() : base(PropertyIds.Decimals) { }

			/// <summary>
			/// Unlike the sibling descriptors, the context-level undefined answer here is dynamic
			/// true.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsUndefined(SpreadInfo component) {
				return component.IsUndefinedCore();
			}

			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsCalculable(SpreadInfo component) {
				return component.IsCalculable(this);
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(SpreadInfo component) {
				// Precision cannot be edited for a discrete method, because its per-period amounts
				// are stored as entered rather than generated from a rounded master amount.
				return component.IsReadOnly(this) || component.GetBuffer().Method.IsDiscrete();
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) {
				return (true);
			}

			/// <summary>
			/// Inclusive bounds: both 0 and 15 are accepted.
			/// </summary>
			protected override ValueRange<int> CoreGetRange(IComponentContext context) {
				return Range(0, 15, RangeBounds.Inclusive);
			}

			protected override BOPropertyValue<int> CoreGetValue(SpreadInfo component) {
				return component.GetBuffer().Precision;
			}

			protected override void OnSetValueRequest(SpreadInfo component, BOPropertyValue<int> value) {
				component.EnterEditMode();
			}

			private static readonly PrecisionProperty sharedDescriptor = new PrecisionProperty();
		}


		/// <summary>
		/// Shared base for the start and end date descriptors. Subclasses only choose which end of
		/// the buffer's TimePeriod they read and write.
		/// </summary>
		public abstract class DateProperty : BODatePropertyDescriptor<SpreadInfo> {
			internal DateProperty(BOPropertyId id) : base(id) { }

			protected abstract TimeFrame? GetValue(TimePeriod source);
			protected abstract void SetValue(ref TimePeriod target, TimeFrame? value);

			protected sealed override SpreadInfo CoreGetActualComponent(IBOComponent source) {
				return ((ISpreadContainer)source).Spread;
			}

			protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected sealed override bool CoreIsUndefined(SpreadInfo component) {
				return component.IsUndefinedCore();
			}

			protected sealed override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected sealed override bool CoreIsCalculable(SpreadInfo component) {
				return component.IsCalculable(this);
			}

			protected sealed override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(true);
			}

			protected sealed override bool CoreIsReadOnly(SpreadInfo component) {
				return component.IsReadOnly(this);
			}

			/// <summary>
			/// Without a component, the allowed date range is the proposal period. For a component
			/// it is the spread's constraining period, taken from the owner.
			/// </summary>
			protected sealed override TimePeriod CoreGetPeriod(IComponentContext context) {
				return context.Proposal.Period;
			}

			protected sealed override TimePeriod CoreGetPeriod(SpreadInfo component) {
				return component.ConstrainingPeriod;
			}

			/// <summary>
			/// A missing bound is returned as an empty property value rather than an exception.
			/// </summary>
			protected sealed override BOPropertyValue<TimeFrame> CoreGetValue(SpreadInfo component) {
				return GetValue(component.GetBuffer().Period).ToPropertyValue();
			}

			protected sealed override void OnSetValueRequest(SpreadInfo component, BOPropertyValue<TimeFrame> value) {
				component.EnterEditMode();
			}

			/// <summary>
			/// Writes by reference into the TimePeriod stored in the buffer, so the buffer's own
			/// Period changes in place. OnMasterChanged then lets subclasses react to the new
			/// master period.
			/// </summary>
			protected sealed override void CoreSetValue(SpreadInfo component, BOPropertyValue<TimeFrame> value) {
				SetValue(ref component.GetBuffer().Period, value.ToNullable());
				component.OnMasterChanged();
			}
		}


		/// <summary>
		/// Reads and writes the Start of the buffer period.
		/// </summary>
		public sealed class StartDateProperty : DateProperty {
			public static StartDateProperty GetDescriptor() {
				return sharedDescriptor;
			}

			private StartDateProperty() : base(PropertyIds.StartDate) { }

			protected override TimeFrame? GetValue(TimePeriod source) {
				return source.Start;
			}

			protected override void SetValue(ref TimePeriod target, TimeFrame? value) {
				target.Start = value;
			}

			private static readonly StartDateProperty sharedDescriptor = new StartDateProperty();
		}


		/// <summary>
		/// Reads and writes the End of the buffer period.
		/// </summary>
		public sealed class EndDateProperty : DateProperty {
			public static EndDateProperty GetDescriptor() {
				return sharedDescriptor;
			}

			private EndDateProperty() : base(PropertyIds.EndDate) { }

			protected override TimeFrame? GetValue(TimePeriod source) {
				return source.End;
			}

			protected override void SetValue(ref TimePeriod target, TimeFrame? value) {
				target.End = value;
			}

			private static readonly EndDateProperty sharedDescriptor = new EndDateProperty();
		}


		/// <summary>
		/// Descriptor for a single period's amount. The shared unindexed instance supports no
		/// value, and it is what TryGetDescriptor returns for the bare Amount id.
		/// </summary>
		public class PeriodAmountProperty : BODecimalPropertyDescriptor<SpreadInfo> {
			public static PeriodAmountProperty GetDescriptor() {
				return sharedDescriptor;
			}
			/// <summary>
			/// Allocates a new descriptor indexed by the period on every call. Callers must not
			/// rely on reference identity for indexed descriptors.
			/// </summary>
			public static PeriodAmountProperty GetDescriptor(TimeFrame period) {
				return new PeriodAmountProperty(BaseId.Indexed(period));
			}

			internal static readonly BOCorePropertyId BaseId = PropertyIds.Amount;

			/// <summary>
			/// Accepts the Amount id without an index, or with an index of type TimeFrame. Any
			/// other index type, or a different base id, yields false and a null descriptor.
			/// </summary>
			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value) {
				if (propertyId.Base == BaseId) {
					if (!propertyId.HasIndex) {
						value = GetDescriptor();
						return true;
					}
					else if (propertyId.HasIndexOfType<TimeFrame>()) {
						value = new PeriodAmountProperty(propertyId);
						return true;
					}
				}
				value = null;
				return false;
			}

			private PeriodAmountProperty(BOPropertyId id) : base(id) { }

			protected override SpreadInfo CoreGetActualComponent(IBOComponent source) {
				return ((ISpreadContainer)source).Spread;
			}


			/// <summary>
			/// Null for the unindexed shared instance. The value accessors below call Period.Value
			/// and so assume an indexed instance.
			/// </summary>
			public TimeFrame? Period {
				get {
					return (Id.HasIndex) ? Id.GetIndexOfType<TimeFrame>() : default(TimeFrame?);
				}
			}


			protected sealed override bool CoreSupportsValue() {
				return Id.HasIndex;
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			/// <summary>
			/// An indexed period is undefined when distribution is unsupported, when the spread is
			/// undefined, when its unit differs from the internal timescale, or when it lies
			/// outside the timescaled constraining period. For example, a quarter frame is
			/// undefined while the timescale is months.
			/// </summary>
			protected override bool CoreIsUndefined(SpreadInfo component) {
				if (!Id.HasIndex) {
					return false;
				}
				if (!component.SupportsDistribution() || component.IsUndefinedCore()) {
					return true;
				}
				var period = Period.Value;
				if(period.Unit != component.TimescaleInternal) {
					return true;
				}
				if (!(component.TimescaledConstrainingPeriod.Includes(period))) {
					return true;
				}
				return false;
			}

			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsCalculable(SpreadInfo component) {
				return component.IsCalculable(this);
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(SpreadInfo component) {
				return component.IsReadOnly(this);
			}

			/// <summary>
			/// An empty input is stored as 0, matching how GetAmount reports amount-enforcing
			/// periods that have no stored value.
			/// </summary>
			protected override double? CoreGetEmptySubstitute() {
				return 0;
			}

			/// <summary>
			/// Same mapping as AmountProperty: a negative default precision means no precision.
			/// </summary>
			protected override int? CoreGetPrecision(SpreadInfo component) {
				int precision = component.DefaultPrecision;
				if (precision < 0) {
					return null;
				}
				else {
					return precision;
				}
			}

			protected override void AdjustSourceValue(SpreadInfo component, ref BOPropertyValue<double> value) { }

			/// <summary>
			/// GetAmount makes sure the periods are built and returns 0 for an amount-enforcing
			/// period with nothing stored.
			/// </summary>
			protected override BOPropertyValue<double> CoreGetValue(SpreadInfo component) {
				var period = Period.Value;
				return component.GetAmount(period).ToPropertyValue();
			}

			/// <summary>
			/// Editing one period's amount turns the spread into a discrete one, so a discrete edit
			/// is started before the value is set.
			/// </summary>
			protected override void OnSetValueRequest(SpreadInfo component, BOPropertyValue<double> value) {
				component.BeginDiscreteEdit();
			}

			/// <summary>
			/// A null value reaches SetAmount as null, and SetAmount then stores it as 0.
			/// </summary>
			protected override void CoreSetValue(SpreadInfo component, BOPropertyValue<double> value) {
				var period = Period.Value;
				component.SetAmount(period, value.ToNullable());
			}

			private static readonly PeriodAmountProperty sharedDescriptor = new PeriodAmountProperty(BaseId);
		}


		/// <summary>
		/// A thin view over the parent spread. The indexer goes through the parent's indexer, and
		/// so through the per-period descriptor.
		/// </summary>
		public sealed class AmountCollection : IAmountCollection, IEnumerable<KeyValuePair<TimeFrame, double>> {
			private SpreadInfo parent;

			internal AmountCollection(SpreadInfo parent) {
				this.parent = parent;
			}


			public double? this[TimeFrame period] {
				get {
					return parent[period];
				}
				set {
					parent[period] = value;
				}
			}

			/// <summary>
			/// Requires an accessible, editing parent, then removes all per-period amounts through
			/// ClearPeriods.
			/// </summary>
			public void Clear() {
				using (var scope = parent.OpenAccessibleScope()) {
					parent.EnsureIsEditing();
					parent.ClearPeriods();
				}
			}

			/// <summary>
			/// Empty means no stored period and no amount-enforcing period, matching the parent's
			/// AnyValue.
			/// </summary>
			public bool IsEmpty() {
				return !parent.AnyValue();
			}

			public IEnumerator<KeyValuePair<TimeFrame, double>> GetEnumerator() {
				return parent.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}


		/// <summary>
		/// Each master property below reads and writes through its shared descriptor, so
		/// validation, read-only checks and the switch into edit mode always apply.
		/// </summary>
		public Curve Curve {
			get { return CurveProperty.GetDescriptor().GetValue(this); }
			set { CurveProperty.GetDescriptor().SetValue(this, value); }
		}

		public SpreadMethod Method {
			get { return MethodProperty.GetDescriptor().GetValue(this); }
			set { MethodProperty.GetDescriptor().SetValue(this, value); }
		}

		public TimeFrame? StartDate {
			get { return StartDateProperty.GetDescriptor().GetNullableValue(this); }
			set { StartDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public TimeFrame? EndDate {
			get { return EndDateProperty.GetDescriptor().GetNullableValue(this); }
			set { EndDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		/// <summary>
		/// Returned as stored in the buffer, in proposal units rather than timescale units.
		/// GetBuffer recalculates first for calculable spreads.
		/// </summary>
		public TimePeriod Period {
			get {
				using (var scope = OpenAccessibleScope()) {
					return GetBuffer().Period;
				}
			}
		}

		public TimePeriod TimescaledPeriod {
			get {
				using (var scope = OpenAccessibleScope()) {
					return GetBuffer().TimescaledPeriod;
				}
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when the buffer is not a valid spread. The result is
		/// shifted by the buffer's fiscal offset and may be widened to whole timescale periods.
		/// </summary>
		public TimePeriod SpreadPeriod {
			get {
				using (var scope = OpenAccessibleScope()) {
					return GetSpreadPeriod(GetBuffer());
				}
			}
		}

		public double? Amount {
			get { return AmountProperty.GetDescriptor().GetNullableValue(this); }
			set { AmountProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public int Precision {
			get { return PrecisionProperty.GetDescriptor().GetValue(this); }
			set { PrecisionProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Always false outside edit mode, because the flag lives in the edit context and is
		/// discarded with it.
		/// </summary>
		public bool AddAmount {
			get {
				using (var scope = OpenAccessibleScope()) {
					return IsEditing() && EditContext.AddAmount;
				}
			}
			// Requires editing, then makes sure the edit context exists before storing the flag in
			// it.
			set {
				using (var scope = OpenSynchronizationScope()) {
					this.EnsureIsEditing();
					EnterEditMode();
					EditContext.AddAmount = value;
				}
			}
		}

		/// <summary>
		/// For a non-calculable spread the total is taken from Original even during an edit, so
		/// uncommitted edits are not included.
		/// </summary>
		public double TotalAmount {
			get {
				using (var scope = OpenAccessibleScope()) {
					return GetBufferTotalAmount();
				}
			}
		}

		/// <summary>
		/// If an edit is open, its copy is discarded; otherwise the OnBeforeEdit hook runs.
		/// Fiscal-year factors are then cleared, Original is reset, the master property rules are
		/// invalidated and a total change is raised.
		/// </summary>
		public void Clear() {
			using (var scope = OpenAccessibleScope()) {
				this.EnsureIsEditing();
				if (IsEditing()) {
					ClearEditContext();
				}
				else {
					OnBeforeEdit();
				}
				ClearFiscalYearFactorsInternal();
				Reset(Original);
				InvalidateMasterProperties();
				OnTotalAmountChanged();
			}
		}

		/// <summary>
		/// The getter throws InvalidOperationException for a frame whose unit is not the internal
		/// timescale. An enforcing period with no stored amount reads as 0 rather than null.
		/// </summary>
		public double? this[TimeFrame timescaledPeriod] {
			get {
				using (var scope = OpenAccessibleScope()) {
					EnsureIsTimescaled(timescaledPeriod);
					return GetAmount(timescaledPeriod);
				}
			}
			// The setter goes through an indexed descriptor, which validates the frame and starts
			// a discrete edit before the amount is stored.
			set {
				PeriodAmountProperty.GetDescriptor(timescaledPeriod).SetNullableValue(this, value);
			}
		}

		/// <summary>
		/// Because enforcing periods read as 0, an actual period with nothing stored still counts
		/// as having a value.
		/// </summary>
		public bool HasValue(TimeFrame period) {
			return this[period].HasValue;
		}

		/// <summary>
		/// Periods are rebuilt first, so a master-defined spread with generated periods counts as
		/// having values.
		/// </summary>
		public bool AnyValue() {
			using (var scope = OpenAccessibleScope()) {
				EnsureValidPeriods();
				return Buffer.periods.Any() || AnyAmountEnforcingPeriods();
			}
		}

		/// <summary>
		/// An undefined period gives false without taking a scope. Otherwise stored periods inside
		/// the range are checked first, then each amount-enforcing period in turn.
		/// </summary>
		public bool AnyValue(TimePeriod timescaledPeriod) {
			if (!timescaledPeriod.IsDefined) {
				return false;
			}
			using (var scope = OpenAccessibleScope()) {
				EnsureIsTimescaled(timescaledPeriod);
				EnsureValidPeriods();
				if (Buffer.periods.AnyInside(timescaledPeriod)) {
					return true;
				}
				if (AnyAmountEnforcingPeriods()) {
					foreach (var period in GetAmountEnforcingPeriods()) {
						if (timescaledPeriod.Includes(period)) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A new view is created on every call. The scope only checks accessibility at creation;
		/// later operations on the view check again themselves.
		/// </summary>
		public IAmountCollection Distribution {
			get {
				using (var scope = OpenAccessibleScope()) {
					return new AmountCollection(this);
				}
			}
		}

		/// <summary>
		/// Keys come from this spread's own enumeration, so they include amount-enforcing periods
		/// with no stored amount, in time order.
		/// </summary>
		public IEnumerable<TimeFrame> Periods {
			get {
				return ((IEnumerable<KeyValuePair<TimeFrame, double>>)this).Keys();
			}
		}

		public TimeUnit Timescale {
			get {
				return Owner.ParentProposal.Timescale;
			}
		}

		/// <summary>
		/// The internal timescale, period unit and fiscal offset are the values the buffers are
		/// built with. The public counterparts are the ones exposed to callers.
		/// </summary>
		internal TimeUnit TimescaleInternal {
			get {
				return Owner.ParentProposal.TimescaleInternal;
			}
		}

		internal TimeUnit PeriodUnitInternal {
			get {
				return owner.ParentProposal.PeriodUnitInternal;
			}
		}

		public int FiscalOffset {
			get {
				return Owner.ParentProposal.TimescaledPeriodFiscalOffset;
			}
		}

		/// <summary>
		/// Used when a buffer is created or updated, so the buffer's timescale and fiscal offset
		/// stay in step with the proposal.
		/// </summary>
		internal int FiscalOffsetInternal {
			get {
				return Owner.ParentProposal.TimescaledPeriodFiscalOffsetInternal;
			}
		}

		/// <inheritdoc/>
		public IPeriodProvider ConstrainingPeriodSource {
			get {
				return Owner.ConstrainingPeriodSource;
			}
		}

		/// <inheritdoc/>
		public TimePeriod ConstrainingPeriod {
			get {
				return Owner.ConstrainingPeriod;
			}
		}

		/// <inheritdoc/>
		public TimePeriod TimescaledConstrainingPeriod {
			get {
				return Owner.TimescaledConstrainingPeriod;
			}
		}

		/// <inheritdoc/>
		public TimePeriod FiscalYearConstrainingPeriod {
			// The owner's constraining period converted to fiscal years. FYFactorProperty uses it
			// to decide which years are defined.
			get {
				using (var scope = OpenAccessibleScope()) {
					return owner.ParentProposal.ToFiscalYearPeriodInternal(owner.ConstrainingPeriod);
				}
			}
		}



		/// <summary>
		/// Opens an accessible scope around the subclass hook, so reading it on an undefined spread
		/// throws.
		/// </summary>
		public int DefaultPrecision {
			get {
				using(var scope = OpenAccessibleScope()) {
					return GetDefaultPrecision();
				}
			}
		}

		/// <summary>
		/// By default, a calculable spread is read-only.
		/// </summary>
		public virtual bool IsReadOnly() {
			return IsCalculable();
		}

		protected bool IsReadOnly(BOPropertyDescriptor<SpreadInfo> descriptor) {
			return IsReadOnly() || IsReadOnlyCore(descriptor);
		}

		protected virtual bool IsReadOnlyCore(BOPropertyDescriptor<SpreadInfo> descriptor) {
			return false;
		}

		/// <summary>
		/// Does nothing when already editing. OnBeforeEdit runs before the clone is taken. The
		/// clone's precision is reset to the default, and OnSpreadEnter runs once EditContext is
		/// set, so IsEditing can already be true inside it.
		/// </summary>
		internal void EnterEditMode() {
			if (IsEditing()) {
				return;
			}
			OnBeforeEdit();

			var editContext = new SpreadEditContext();
			editContext.Buffer = Clone(GetBuffer());
			editContext.Buffer.Precision = GetDefaultPrecision();
			EditContext = editContext;
			OnSpreadEnter();
		}

		protected virtual void OnSpreadEnter() { }

		protected virtual void OnEditCommited() { }

		protected virtual void OnMasterChanged() { }

		protected virtual void OnTotalAmountChanged() { }

		/// <summary>
		/// All four conditions must hold. A leftover EditContext is ignored once the owner stops
		/// editing or the spread becomes calculable.
		/// </summary>
		protected bool IsEditing() {
			return !IsCalculable() && !IsReadOnly() && owner.IsEditing() && EditContext != null;
		}

		/// <summary>
		/// Periods must be built from the master info first, because SetDiscretePeriodsCore clears
		/// that master info. Reversing the order would leave no per-period amounts.
		/// </summary>
		private void SetDiscreteBuffer() {
			var original = Original;
			EnsurePeriodsBuilt(original);
			SetDiscretePeriodsCore(original);
			ClearFiscalYearFactorsInternal();
			InvalidateMasterProperties();
		}

		/// <summary>
		/// Rules for all five master properties are invalidated on the owner, so the UI and
		/// validation re-read them after the buffer changes.
		/// </summary>
		private void InvalidateMasterProperties() {
			ISpreadContainer owner = Owner;
			((ICoreObject)owner).InvalidateRules(PropertyIds.SpreadMethod);
			((ICoreObject)owner).InvalidateRules(PropertyIds.Curve);
			((ICoreObject)owner).InvalidateRules(PropertyIds.StartDate);
			((ICoreObject)owner).InvalidateRules(PropertyIds.EndDate);
			((ICoreObject)owner).InvalidateRules(PropertyIds.SpreadAmount);
		}

		protected virtual void OnBeforeEdit() { }

		/// <summary>
		/// Does nothing unless IsEditing holds, so ClearEditContext never sees a null context from
		/// here.
		/// </summary>
		internal void CancelEdit() {
			if (!IsEditing()) {
				return;
			}
			ClearEditContext();
		}

		/// <summary>
		/// Requires a non-null EditContext. The working buffer is reset before the context is
		/// dropped.
		/// </summary>
		protected void ClearEditContext() {
			Reset(EditContext.Buffer);
			EditContext = null;
		}

		protected virtual void InvalidateRules(BOPropertyId id) {
			((ICoreObject)owner).InvalidateRules(id);
		}

		/// <summary>
		/// Does nothing when the owner is not editing. Any open edit is cancelled; a new owner is
		/// then reinitialised with defaults, and an existing owner goes through UndoCore.
		/// </summary>
		public void Undo() {
			using (var scope = OpenSynchronizationScope()) {
				if (!owner.IsEditing()) {
					return;
				}

				CancelEdit();
				if (owner.IsNew()) {
					InitializeNew();
				}
				else {
					UndoCore();
				}
				InvalidateMasterProperties();
				((ICoreObject)owner).InvalidateRules(PropertyIds.Amount);
				OnEditCommited();
			}
		}

		protected virtual void UndoCore() { }

		protected virtual bool IsCalculable(BOPropertyDescriptor<SpreadInfo> descriptor) {
			return false;
		}

		protected virtual bool IsCalculable() {
			return false;
		}

		/// <summary>
		/// Throws by default. Any subclass whose IsCalculable can return true must override this
		/// and InvalidateCalculation, because Recalc and InvalidateCore call them.
		/// </summary>
		protected virtual void CalculateCore() {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns at once for non-calculable spreads. With force set, the calculation is
		/// invalidated first; a valid calculation buffer then skips the work, otherwise it is
		/// recomputed and a total change is raised.
		/// </summary>
		protected void Recalc(bool force) {
			if (!IsCalculable()) {
				return;
			}
			if (force) {
				InvalidateCalculation();
			}
			if (IsCalcBufferValid()) {
				return;
			}
			CalculateCore();
			OnTotalAmountChanged();
		}

		/// <summary>
		/// By default, the calculation counts as valid once any buffer exists.
		/// </summary>
		protected virtual bool IsCalcBufferValid() {
			return Buffer != null;
		}

		/// <summary>
		/// Recalculation must come before rebuilding, because the periods are generated from the
		/// recalculated master info.
		/// </summary>
		private void CompleteRecalc(bool force) {
			Recalc(force);
			RebuildPeriods(force);
		}

		internal void Invalidate(bool calculableOnly = true) {
			InvalidateCore(calculableOnly);
		}

		/// <summary>
		/// For a calculable spread the calculation is invalidated. With calculableOnly false, other
		/// spreads have their buffer updated to the current timescale and fiscal offset instead.
		/// </summary>
		protected virtual void InvalidateCore(bool calculableOnly) {
			if (IsCalculable()) {
				InvalidateCalculation();
			}
			else if(!calculableOnly) {
				InvalidateBuffer();
			}
		}

		protected virtual void InvalidateCalculation() {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Does nothing when there is no buffer.
		/// </summary>
		protected void InvalidateBuffer() {
			Buffer?.Update(TimescaleInternal, FiscalOffsetInternal);
		}

		/// <summary>
		/// New spreads default to the weighted average method with the even system curve from the
		/// owner's library.
		/// </summary>
		internal virtual void InitializeNew() {
			InitializeNew(SpreadMethod.WeightedAvg, Curves.System.CurveEven);
		}

		/// <summary>
		/// Reports an inaccessible owner as undefined as well, without throwing.
		/// </summary>
		public bool IsUndefined() {
			using(var scope = OpenSynchronizationScope()) {
				return !owner.IsAccessible() || IsUndefinedCore();
			}
		}

		internal virtual bool IsUndefinedCore() {
			return false;
		}

		/// <summary>
		/// Checks the owner first, then throws InvalidOperationException when the subclass reports
		/// the spread as undefined.
		/// </summary>
		protected virtual void EnsureIsAccessible() {
			Owner.EnsureIsAccessible();
			if(IsUndefinedCore()) {
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Asks the owner's edit context for an apply-spread handler, and returns false when none
		/// is registered. The owner is cast to BusinessObject.
		/// </summary>
		internal virtual bool ShouldClearValuesOutsidePeriod() {
			var handler = ((BusinessObject)owner).EditContext.GetService<IApplySpreadHandler>();
			if(handler == null) {
				return false;
			}
			return handler.ClearOutsidePeriods();
		}

		/// <summary>
		/// Notifies the registered handler, if any, before actuals are removed.
		/// </summary>
		protected virtual void OnBeforeRemoveActuals() {
			var handler = ((BusinessObject)owner).EditContext.GetService<IApplySpreadHandler>();
			if (handler != null) {
				handler.OnBeforeRemoveActuals();
			}
		}

		/// <summary>
		/// Signals a content change on the owning component.
		/// </summary>
		protected void OnChanged() {
			Owner.Component.ContentChanged();
		}

		protected static bool IsMonthlyOrDaily(TimePeriod value) {
			return (value.Unit == TimeUnit.Month || value.Unit == TimeUnit.Day);
		}

		protected bool IsTimescaled(TimeFrame value) {
			return value.Unit == TimescaleInternal;
		}

		protected bool IsTimescaled(TimePeriod value) {
			return value.Unit == TimescaleInternal;
		}

		protected static void EnsureIsMonthlyOrDaily(TimePeriod value) {
			if (IsMonthlyOrDaily(value)) {
				return;
			}
			throw new InvalidOperationException();
		}

		protected void EnsureIsTimescaled(TimeFrame value) {
			if (IsTimescaled(value)) {
				return;
			}
			throw new InvalidOperationException();
		}

		protected void EnsureIsTimescaled(TimePeriod value) {
			if (IsTimescaled(value)) {
				return;
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Conditional on DEBUG, so calls to these asserts are removed from other builds along with
		/// their arguments.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		protected void AssertIsTimescaled(TimeFrame value) {
			System.Diagnostics.Debug.Assert(IsTimescaled(value));
		}

		[System.Diagnostics.Conditional("DEBUG")]
		protected void AssertIsTimescaled(TimePeriod value) {
			System.Diagnostics.Debug.Assert(IsTimescaled(value));
		}

		protected TimescaleInfo TimescaleInfo {
			get {
				return owner.ParentProposal.TimescaleInfoInternal;
			}
		}

		/// <summary>
		/// Converts between proposal units and timescale units. The back-conversion is clipped to
		/// the constraining period.
		/// </summary>
		protected TimePeriod ToTimescaled(TimePeriod period) {
			return TimescaleInfo.Convert(period);
		}

		protected TimePeriod ToPeriod(TimePeriod timescaledPeriod) {
			return TimescaleInfo.ConvertBack(timescaledPeriod, ConstrainingPeriod);
		}

		/// <summary>
		/// False by default. The public actual-period queries then return false, empty or an
		/// undefined range, and the mutators throw NotSupportedException.
		/// </summary>
		public virtual bool SupportsActuals() {
			return false;
		}

		public bool IsActual(TimeFrame timescaledPeriod) {
			using (var scope = OpenAccessibleScope()) {
				EnsureIsTimescaled(timescaledPeriod);
				return IsActualInternal(timescaledPeriod);
			}
		}

		/// <summary>
		/// Skips the core hook when actuals are unsupported, so subclasses without actuals need not
		/// override IsActualCore.
		/// </summary>
		internal bool IsActualInternal(TimeFrame timescaledPeriod) {
			return SupportsActuals() && IsActualCore(timescaledPeriod);
		}

		protected virtual bool IsActualCore(TimeFrame timescaledPeriod) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns a shared empty list when actuals are unsupported.
		/// </summary>
		internal IReadOnlyList<TimeFrame> GetActualPeriodsInternal() {
			if (!SupportsActuals()) {
				return Array<TimeFrame>.Empty;
			}
			return GetActualPeriodsCore();
		}

		protected virtual IReadOnlyList<TimeFrame> GetActualPeriodsCore() {
			throw new NotImplementedException();
		}

		internal TimePeriod GetActualPeriodRangeInternal() {
			if (!SupportsActuals()) {
				return TimePeriod.Undefined;
			}
			return GetActualPeriodRangeCore();
		}

		/// <summary>
		/// Assumes the actual periods come back sorted. The range runs from the first to the last,
		/// inclusive. For example, actuals at months 3, 5 and 9 give a period starting at 3 with
		/// length 9 - 3 + 1 = 7, and a single actual gives length 1.
		/// </summary>
		protected virtual TimePeriod GetActualPeriodRangeCore() {
			if (!AnyActualsCore()) {
				return TimePeriod.Undefined;
			}
			var periods = GetActualPeriodsCore();
			var start = periods[0];
			var end = (periods.Count > 1 ? periods[periods.Count - 1] : start);
			return new TimePeriod(start, end - start + 1);
		}

		public bool AnyActuals() {
			if (!SupportsActuals()) {
				return false;
			}
			using (var scope = OpenAccessibleScope()) {
				return AnyActualsCore();
			}

		}

		internal bool AnyActualsInternal() {
			return SupportsActuals() && AnyActualsCore();
		}

		protected virtual bool AnyActualsCore() {
			throw new NotImplementedException();
		}

		public bool AnyActuals(TimePeriod timescaledPeriod) {
			return AnyActuals(timescaledPeriod, false);
		}

		public bool AnyActualsOutside(TimePeriod timescaledPeriod) {
			return AnyActuals(timescaledPeriod, true);
		}

		/// <summary>
		/// An undefined range gives false. The range must be timescaled; with outside set, the core
		/// reports actuals outside the range instead of inside it.
		/// </summary>
		private bool AnyActuals(TimePeriod timescaledPeriod, bool outside) {
			if (!SupportsActuals() || !timescaledPeriod.IsDefined) {
				return false;
			}
			using (var scope = OpenAccessibleScope()) {
				EnsureIsTimescaled(timescaledPeriod);
				return AnyActualsCore(timescaledPeriod, outside);
			}
		}

		internal bool AnyActualsInternal(TimePeriod timescaledPeriod) {
			return AnyActualsInternal(timescaledPeriod, false);
		}

		internal bool AnyActualsOutsideInternal(TimePeriod timescaledPeriod) {
			return AnyActualsInternal(timescaledPeriod, true);
		}

		private bool AnyActualsInternal(TimePeriod timescaledPeriod, bool outside) {
			if (!SupportsActuals() || !timescaledPeriod.IsDefined) {
				return false;
			}
			return AnyActualsCore(timescaledPeriod, outside);
		}

		protected virtual bool AnyActualsCore(TimePeriod timescaledPeriod, bool outside) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Checks in this order: actuals supported, spread editing, frame timescaled, frame inside
		/// the timescaled constraining period. Otherwise it throws. Setting a flag to its current
		/// value does nothing.
		/// </summary>
		public void SetActual(TimeFrame timescaledPeriod, bool value) {
			using (var scope = OpenSynchronizationScope()) {
				if (!SupportsActuals()) {
					throw new NotSupportedException();
				}
				this.EnsureIsEditing();
				EnsureIsTimescaled(timescaledPeriod);
				if (!TimescaledConstrainingPeriod.Includes(timescaledPeriod)) {
					throw new ArgumentOutOfRangeException("period");
				}

				if (IsActualInternal(timescaledPeriod) == value) {
					return;
				}
				// Setting the first actual converts the spread to discrete per-period amounts
				// before any flag exists.
				if (!AnyActualsCore()) {
					BeginDiscreteEdit();
				}
				// Marking a period actual widens the master period to cover it, within the
				// constraining period. Clearing a flag never narrows it.
				if (value) {
					Buffer.AddToMasterPeriod(timescaledPeriod, ConstrainingPeriod);
				}
				SetActualCore(timescaledPeriod, value);
				OnChanged();
			}
		}

		protected virtual void SetActualCore(TimeFrame timescaledPeriod, bool value) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Throws when actuals are unsupported, requires editing, and raises a change only when
		/// some actual was actually cleared.
		/// </summary>
		public void ClearActuals() {
			using (var scope = OpenSynchronizationScope()) {
				if (!SupportsActuals()) {
					throw new NotSupportedException();
				}
				this.EnsureIsEditing();
				if (!AnyActualsCore()) {
					return;
				}
				ClearActualsCore();
				OnChanged();
			}
		}

		protected virtual void ClearActualsCore() {
			throw new NotImplementedException();
		}

		/// <summary>
		/// An undefined range or unsupported actuals gives false without calling the hook. The
		/// callback is passed to the core, which is given it to run before the first removal.
		/// </summary>
		internal bool ClearActualsOutsideInternal(TimePeriod timescaledPeriod, Action beforeRemoveFirst) {
			if (!SupportsActuals() || !timescaledPeriod.IsDefined) {
				return false;
			}
			return ClearActualsOutsideCore(timescaledPeriod, beforeRemoveFirst);
		}

		protected virtual bool ClearActualsOutsideCore(TimePeriod timescaledPeriod, Action beforeRemoveFirst) {
			throw new NotImplementedException();
		}



		/// <summary>
		/// A new view is created on every call, without a scope or an accessibility check.
		/// </summary>
		public FYFactorCollection FiscalYearFactors {
			get { return new FYFactorCollection(this); }
		}

		/// <summary>
		/// Both the subclass and the proposal must support fiscal-year factors.
		/// </summary>
		public bool SupportsFiscalYears() {
			return SupportsFiscalYearsCore() && this.GetProposal().SupportsFiscalYearFactors();
		}

		protected virtual bool SupportsFiscalYearsCore() {
			return false;
		}

		protected virtual double GetFiscalYearFactorCore(int fiscalYear) {
			throw new NotImplementedException();
		}

		protected virtual void SetFiscalYearFactorCore(int fiscalYear, double factor) {
			throw new NotImplementedException();
		}


		/// <summary>
		/// Does nothing when fiscal years are unsupported, and then raises the factor-set hook once
		/// after clearing.
		/// </summary>
		private void ClearFiscalYearFactorsInternal() {
			if (!SupportsFiscalYears()) {
				return;
			}
			ClearFiscalYearFactorsCore();
			OnFiscalYearFactorPropertySet();
		}

		internal virtual void ClearFiscalYearFactorsCore() {
			throw new NotImplementedException();
		}

		internal virtual FYFactorsHolder GetFiscalYearFactors() {
			throw new NotImplementedException();
		}

		/// <summary>
		/// A stored 0 is reported as no factor, consistent with the descriptor storing empty input
		/// as 0.
		/// </summary>
		private double? GetFiscalYearFactor(int fiscalYear) {
			var value = GetFiscalYearFactorCore(fiscalYear);
			if (value == 0) {
				return null;
			}
			return value;
		}

		/// <summary>
		/// Recalculation and period rebuilding come before edit mode, so the clone starts from
		/// current periods. A null factor is stored as 0.
		/// </summary>
		private void SetFiscalYearFactor(int fiscalYear, double? factor) {
			CompleteRecalc(false);
			EnterEditMode();
			SetFiscalYearFactorCore(fiscalYear, factor ?? 0);
			OnFiscalYearFactorPropertySet();
		}

		protected virtual void OnFiscalYearFactorPropertySet() { }

		/// <summary>
		/// Throws when unsupported and requires editing. Periods are rebuilt and edit mode entered
		/// before the factors are cleared.
		/// </summary>
		public void ClearFiscalYearFactors() {
			using (var scope = OpenSynchronizationScope()) {
				if (!SupportsFiscalYears()) {
					throw new NotSupportedException();
				}
				this.EnsureIsEditing();
				CompleteRecalc(false);
				EnterEditMode();
				ClearFiscalYearFactorsCore();
			}
			// The notification hook runs after the synchronization scope has been exited.
			OnFiscalYearFactorPropertySet();
		}

		/// <summary>
		/// Factors are rounded to 4 decimals by default. EnsureCanProcessFYFactors uses the same
		/// precision to test whether factors still sum to 1.
		/// </summary>
		internal virtual int GetFYFactorPrecision() {
			return 4;
		}


		/// <summary>
		/// A view over the parent's fiscal-year factors. Single-year access goes through an indexed
		/// descriptor, so range and read-only checks apply.
		/// </summary>
		public class FYFactorCollection : ICountProvider, IEnumerable<KeyValuePair<int, double>> {
			private SpreadInfo parent;
			public SpreadInfo Parent {
				get { return parent; }
			}

			internal FYFactorCollection(SpreadInfo parent) {
				this.parent = parent;
			}


			public double? this[int year] {
				get {
					return FYFactorProperty.GetDescriptor(year).GetNullableValue(parent);
				}
				set {
					FYFactorProperty.GetDescriptor(year).SetNullableValue(parent, value);
				}
			}

			/// <summary>
			/// When fiscal years are unsupported this does nothing, unlike Count, which throws
			/// NotSupportedException.
			/// </summary>
			public void Clear() {
				using(var scope = parent.OpenAccessibleScope()) {
					parent.EnsureIsEditing();
					if (parent.SupportsFiscalYears()) {
						parent.ClearFiscalYearFactors();
					}
				}
			}

			/// <summary>
			/// Throws NotSupportedException when fiscal years are unsupported, otherwise counts the
			/// factors the subclass holds.
			/// </summary>
			public int Count {
				get {
					using (var scope = parent.OpenAccessibleScope()) {
						if(!parent.SupportsFiscalYears()) {
							throw new NotSupportedException();
						}
						var factors = parent.GetFiscalYearFactors();
						return factors.Count;
					}
				}
			}

			/// <summary>
			/// Checks accessibility without taking a synchronization scope around the enumeration.
			/// </summary>
			public IEnumerator<KeyValuePair<int, double>> GetEnumerator() {
				parent.EnsureIsAccessible();
				var factors = parent.GetFiscalYearFactors();
				return factors.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}


		/// <summary>
		/// Per-year factor descriptor. Indexed instances are created on every call, and the
		/// unindexed shared instance supports no value.
		/// </summary>
		public class FYFactorProperty : BODecimalPropertyDescriptor<SpreadInfo> {
			public static FYFactorProperty GetDescriptor() {
				return sharedDescriptor;
			}
			public static FYFactorProperty GetDescriptor(int year) {
				return new FYFactorProperty(BaseId.Indexed(year));
			}

			internal static readonly BOCorePropertyId BaseId = PropertyIds.FiscalYearFactor;

			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value) {
				if (propertyId.Base == BaseId) {
					if (!propertyId.HasIndex) {
						value = GetDescriptor();
						return true;
					}
					else if (propertyId.HasIndexOfType<int>()) {
						value = new FYFactorProperty(propertyId);
						return true;
					}
				}
				value = null;
				return false;
			}

			private FYFactorProperty(BOPropertyId id) : base(id) { }

			protected override SpreadInfo CoreGetActualComponent(IBOComponent source) {
				return ((ISpreadContainer)source).Spread;
			}


			public int? Year {
				get {
					return (Id.HasIndex) ? Id.GetIndexOfType<int>() : default(int?);
				}
			}


			protected sealed override bool CoreSupportsValue() {
				return Id.HasIndex;
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			/// <summary>
			/// Undefined when the spread is undefined, fiscal years are unsupported, no year index
			/// is given, or the year lies outside the fiscal-year constraining period.
			/// </summary>
			protected override bool CoreIsUndefined(SpreadInfo component) {
				if (component.IsUndefinedCore() || !component.SupportsFiscalYears() || !Id.HasIndex) {
					return true;
				}

				var fiscalYearParentPeriod = component.FiscalYearConstrainingPeriod;
				return !fiscalYearParentPeriod.Includes(TimeFrame.FromYear(Year.Value));
			}

			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsCalculable(SpreadInfo component) {
				return component.IsCalculable(this);
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(SpreadInfo component) {
				return component.IsReadOnly(this);
			}

			protected override double? CoreGetEmptySubstitute() {
				return 0;
			}

			protected override int? CoreGetPrecision(SpreadInfo component) {
				return component.GetFYFactorPrecision();
			}

			/// <summary>
			/// Factors are accepted from 0 to 1 inclusive, with empty input stored as 0.
			/// </summary>
			protected override ValueRange<double> CoreGetRange(IComponentContext context) {
				return Range(0.0, 1.0, RangeBounds.Inclusive);
			}

			protected override BOPropertyValue<double> CoreGetValue(SpreadInfo component) {
				return component.GetFiscalYearFactor(Year.Value).ToPropertyValue();
			}

			protected override void CoreSetValue(SpreadInfo component, BOPropertyValue<double> value) {
				component.SetFiscalYearFactor(Year.Value, value.ToNullable());
			}

			private static readonly FYFactorProperty sharedDescriptor = new FYFactorProperty(BaseId);
		}


		/// <summary>
		/// Periods marked actual cannot have their amounts edited.
		/// </summary>
		protected bool IsReadOnly(TimeFrame timescaledPeriod) {
			return IsActualInternal(timescaledPeriod);
		}

		public virtual bool SupportsDistribution() {
			return true;
		}

		/// <summary>
		/// Any open edit is cancelled first. A non-discrete, non-calculable spread with a zero
		/// master amount has nothing to clear, so it returns. Marking periods built before the
		/// discrete edit stops them being regenerated from master info. Original is read again
		/// afterwards because the discrete edit works on it.
		/// </summary>
		private void ClearPeriods() {
			CancelEdit();

			SpreadBuffer original;
			if (!IsCalculable()) {
				original = Original;
				if (!original.Method.IsDiscrete()) {
					if (original.Amount == 0) {
						return;
					}
					original.PeriodsBuilt = true;
				}
			}
			// Converts the spread to discrete per-period amounts before they are removed.
			BeginDiscreteEdit();
			// Periods are marked built only when ClearPeriods reports a change.
			original = Original;
			if(original.ClearPeriods()) {
				original.PeriodsBuilt = true;
			}
		}

		/// <summary>
		/// Periods are rebuilt before the write. A null value is stored as 0.
		/// </summary>
		private void SetAmount(TimeFrame timescaledPeriod, double? value) {
			EnsureValidPeriods();

			SpreadBuffer buffer = Buffer;
			double actualAmount = (value ?? 0);
			// A nonzero value, or a buffer set to keep zeroes, extends the master period to
			// include the frame, clipped to the owner's constraining period. A zero written to an
			// ordinary buffer leaves the master period alone.
			bool storeZeroes = ((actualAmount != 0) || buffer.StoreZeroes);
			if (buffer.SetAmount(timescaledPeriod, actualAmount)) {
				if (storeZeroes) {
					buffer.AddToMasterPeriod(timescaledPeriod, this.owner.ConstrainingPeriod);
				}
				OnTotalAmountChanged();
			}
		}

		/// <summary>
		/// Periods are rebuilt before reading, so a master-defined spread returns generated
		/// amounts.
		/// </summary>
		protected double? GetAmount(TimeFrame timescaledPeriod) {
			EnsureValidPeriods();

			double? amount = Buffer.GetAmount(timescaledPeriod);
			// A missing stored amount reads as 0 for an amount-enforcing period, and as null
			// otherwise.
			if (!amount.HasValue && IsAmountEnforcingPeriodCore(timescaledPeriod)) {
				return 0;
			}
			return amount;
		}

		protected virtual bool SupportsLoadingMethods() {
			return true;
		}

		protected virtual CurveLibrary Curves {
			get { return Owner.ComponentContext.Library.Curves; }
		}

		/// <summary>
		/// For a calculable spread, or an owner that is not a BusinessObject, the curve reference
		/// is assigned directly. Otherwise it goes through the owner's data buffer.
		/// </summary>
		protected virtual void SetCurveReference(ref Curve target, Curve value) {
			var businessObject = Owner as BusinessObject;
			if (businessObject == null || IsCalculable()) {
				target = value;
			}
			else {
				businessObject.DataBuffer.SetReferenceField(ref target, value);
			}
		}

		/// <summary>
		/// GetBuffer runs Recalc first. Buffer does not, so callers of Buffer must make sure the
		/// calculation is current themselves.
		/// </summary>
		internal SpreadBuffer GetBuffer() {
			Recalc(false);
			return Buffer;
		}

		internal SpreadBuffer GetOriginalBuffer() {
			Recalc(false);
			return Original;
		}

		/// <summary>
		/// The edit-context copy while IsEditing holds, otherwise the committed Original.
		/// </summary>
		internal SpreadBuffer Buffer {
			get {
				return (IsEditing()) ? EditContext.Buffer : Original;
			}
		}


		/// <summary>
		/// True when the target is discrete, or when the method, curve or master period differs
		/// between the two buffers.
		/// </summary>
		private static bool DiscreteAddition(SpreadBuffer buffer, SpreadBuffer otherBuffer) {
			return (buffer.Method.IsDiscrete() || buffer.Method != otherBuffer.Method
				|| buffer.Curve != otherBuffer.Curve || buffer.Period != otherBuffer.Period);
		}

		/// <summary>
		/// Does nothing unless editing. The subclass applies the edit, then a content change is
		/// signalled on the owner's component.
		/// </summary>
		public void ApplySpread(bool forceAddAmount = false) {
			using (var scope = OpenSynchronizationScope()) {
				if (!IsEditing()) {
					return;
				}
				ApplySpreadCore(forceAddAmount);
				OnChanged();
			}
		}

		/// <summary>
		/// Gets the time period in which some value is defined (theoretically). 
		/// </summary>
		public TimePeriod GetEffectivePeriod() {
			return GetEffectivePeriod(false);
		}

		internal TimePeriod GetEffectivePeriodInternal() {
			return GetEffectivePeriodCore(false, null, null);
		}

		internal TimePeriod GetEffectivePeriodCore(SpreadBuffer buffer, FlexShiftOperation operation = null) {
			return GetEffectivePeriodCore(false, buffer, operation);
		}

		public TimePeriod GetTimescaledEffectivePeriod() {
			return GetEffectivePeriod(true);
		}

		internal TimePeriod GetTimescaledEffectivePeriodInternal() {
			return GetEffectivePeriodCore(true, null, null);
		}

		private TimePeriod GetEffectivePeriod(bool timescaled) {
			using (var scope = OpenAccessibleScope()) {
				return GetEffectivePeriodCore(timescaled);
			}
		}

		/// <summary>
		/// The result is the union of the amount-enforcing range, the timescaled master period when
		/// it has a duration, and the range of stored periods for a discrete method. Unless
		/// timescaled output is requested, a defined result is converted back to proposal units.
		/// </summary>
		private TimePeriod GetEffectivePeriodCore(bool timescaled, SpreadBuffer buffer = null, FlexShiftOperation operation = null) {
			if (buffer == null) {
				buffer = GetBuffer();
			}

			var result = GetAmountEnforcingPeriodRange();
			if (!buffer.IsUndefined && buffer.Period.HasDuration) {
				result = result.Combine(buffer.TimescaledPeriod);
			}

			// Only discrete spreads contribute their stored period range. Generated periods of a
			// master spread are already covered by the master period.
			if (buffer.Method.IsDiscrete()) {
				result = result.Combine(buffer.periods.Period);
			}
			// An undefined union is returned as is, without conversion.
			if (!timescaled && result.IsDefined) {
				result = this.ToPeriod(buffer, result, operation);
			}
			return result;
		}

		/// <summary>
		/// Gets the time period in which some value has actually been set - not necessarily explicitly. 
		/// </summary>
		public TimePeriod GetActualPeriod() {
			return GetActualPeriod(false);
		}

		internal TimePeriod GetActualPeriodInternal() {
			return GetActualPeriodCore(false);
		}

		public TimePeriod GetTimescaledActualPeriod() {
			return GetActualPeriod(true);
		}

		internal TimePeriod GetTimescaledActualPeriodInternal() {
			return GetActualPeriodCore(true);
		}

		private TimePeriod GetActualPeriod(bool timescaled) {
			using (var scope = OpenAccessibleScope()) {
				return GetActualPeriodCore(timescaled);
			}
		}

		/// <summary>
		/// Unlike GetEffectivePeriodCore, only enforcing periods and stored periods count here,
		/// whatever the method. Periods are rebuilt first.
		/// </summary>
		private TimePeriod GetActualPeriodCore(bool timescaled) {
			EnsureValidPeriods();

			var buffer = Buffer;
			var result = GetAmountEnforcingPeriodRange().Combine(buffer.periods.Period);
			if (!timescaled && result.IsDefined) {
				result = this.ToPeriod(buffer, result);
			}
			return result;
		}

		/// <summary>
		/// The frame must be timescaled, or InvalidOperationException is thrown. It is converted
		/// back to proposal units using the current buffer.
		/// </summary>
		public TimePeriod GetPeriod(TimeFrame timescaledPeriod) {
			using (var scope = OpenAccessibleScope()) {
				EnsureIsTimescaled(timescaledPeriod);
				return this.ToPeriod(GetBuffer(), timescaledPeriod.ToPeriod());
			}
		}

		internal Func<TimeFrame, TimePeriod> GetPeriodConverter() {
			return GetPeriodConverter(Buffer);
		}

		/// <summary>
		/// With no usable master period, every frame is converted back within the constraining
		/// period. Otherwise the current values are captured, so later buffer changes do not affect
		/// the returned function.
		/// </summary>
		private Func<TimeFrame, TimePeriod> GetPeriodConverter(SpreadBuffer source) {
			if(source.IsUndefined || !source.Period.HasDuration) {
				var timescaleInfo = TimescaleInfo;
				var constrainingPeriod = ConstrainingPeriod;
				return (timescaledDate) => timescaleInfo.ConvertBack(timescaledDate.ToPeriod(), constrainingPeriod);
			}

			var timescaleInfo2 = TimescaleInfo;
			var maxConstrainingPeriod = ConstrainingPeriod;
			var maxPeriod = source.Period;
			var maxTimescaledPeriod = source.TimescaledPeriod;
			// A frame up to the end of the timescaled master period converts normally. A later
			// frame shifts the proposal master period by the frame's index in the timescaled
			// master period and clips the result to the constraining period.
			return (timescaledDate) => {
				if (timescaledDate <= maxTimescaledPeriod.End) {
					return timescaleInfo2.ConvertBack(timescaledDate.ToPeriod(), maxConstrainingPeriod);
				}
				return maxPeriod.Shift(maxTimescaledPeriod.IndexOf(timescaledDate)).Intersect(maxConstrainingPeriod);
			};
		}

		internal void FlexShift(FlexShiftOperation operation) {
			FlexShift(operation, true);
		}

		/// <summary>
		/// Returns Undefined when there is no effective period. Without KeepOriginalDistribution
		/// and without a curve, the distribution is cut to the new range; otherwise it is
		/// relocated.
		/// </summary>
		internal TimePeriod FlexShift(FlexShiftOperation operation, bool constrained) {
			var buffer = Buffer;
			var oldPeriod = GetEffectivePeriodCore(buffer, operation);
			if (!oldPeriod.IsDefined) {
				return TimePeriod.Undefined;
			}
			// Chooses between cutting and relocating the distribution.
			if (!operation.Parameters.KeepOriginalDistribution && operation.Parameters.Curve == null) {
				return CutDistribution(operation, buffer, oldPeriod, constrained);
			}
			else {
				return RelocateDistribution(operation, buffer, oldPeriod, constrained);
			}
		}

		/// <summary>
		/// When constrained, the new range is the old effective period clipped to the constraining
		/// period. When not constrained, it is the old period clipped to the operation applied to
		/// it. If nothing changes, the old period is returned unchanged.
		/// </summary>
		private TimePeriod CutDistribution(FlexShiftOperation operation, SpreadBuffer buffer, TimePeriod oldPeriod, bool constrained) {
			var newPeriod = oldPeriod.Intersect(constrained ? ConstrainingPeriod : operation.ApplyTo(oldPeriod));
			if (oldPeriod == newPeriod) {
				return oldPeriod;
			}
			// EnsureCanProcess runs before anything is cleared. Afterwards the effective period is
			// computed again and intersected once more, since that call can change the buffer.
			EnsureCanProcess(operation, oldPeriod, newPeriod, true);
			if (newPeriod.IsDefined) {
				// If nothing effective remains after processing, the result is Undefined.
				oldPeriod = GetEffectivePeriodCore(buffer, operation);
				if (!oldPeriod.IsDefined) {
					return TimePeriod.Undefined;
				}
				newPeriod = newPeriod.Intersect(oldPeriod);
				if (oldPeriod == newPeriod) {
					return oldPeriod;
				}
			}
			// An empty new range clears the whole spread rather than cutting it.
			if (!newPeriod.IsDefined) {
				Clear();
				return TimePeriod.Undefined;
			}

			// Values outside the new range are cleared only for non-loading methods. They are also
			// kept when fiscal-year factors exist and the amount is read-only.
			var newMethod = buffer.Method;
			if (!newMethod.IsLoading()) {
				if (!(SupportsFiscalYears() && GetFiscalYearFactors().Count > 0 && IsReadOnly(AmountProperty.GetDescriptor()))) {
					ClearOutsidePeriods(newPeriod, oldPeriod);
				}
			}

			var target = newPeriod;
			// The method is not changed here, so this branch only applies if newMethod differs
			// from the buffer's method. In that case the target's bounds are removed before the
			// spread period is set.
			if (buffer.Method.IsDiscrete() && !newMethod.IsDiscrete()) {
				target.End = null;
				target.Start = null;
			}
			SetSpreadPeriod(buffer, target, newMethod.IsDiscrete());
			return newPeriod;
		}

		/// <summary>
		/// With no new range, factors must be cleared if any exist. Otherwise the factors of the
		/// base spread periods are summed and rounded to the factor precision. For example, 0.5 and
		/// 0.4999 sum to 0.9999 at 4 decimals, which is below 1, so the operation is asked for
		/// permission and the factors are cleared.
		/// </summary>
		internal void EnsureCanProcessFYFactors(FlexShiftOperation operation, TimePeriod newPeriod) {
			bool clear;
			if (!newPeriod.IsDefined) {
				clear = GetFiscalYearFactors().Count > 0;
			}
			else {
				clear = PPMath.Round(GetBaseSpreadPeriods(newPeriod).Sum(item => item.Factor), GetFYFactorPrecision()) < 1;
			}
			if (clear) {
				operation.EnsureCanRemoveFYFactors();
				ClearFiscalYearFactorsCore();
			}
		}

		/// <summary>
		/// Only a valid spread is adjusted. Anything else is left untouched.
		/// </summary>
		internal void AdjustToTotal(double total, bool forceExact) {
			var buffer = Buffer;
			if (buffer.IsValidSpread()) {
				AdjustToTotal(buffer, total, forceExact);
			}
		}


		/// <summary>
		/// Adds the source spread, scaled by a single factor, into this spread's buffer. A discrete
		/// target first has its precision reset to the default.
		/// </summary>
		internal void Add(SpreadInfo spreadInfo, double spreadFactor) {
			var sourceBuffer = spreadInfo.GetBuffer();
			var targetBuffer = GetBuffer();

			var discreteResult = targetBuffer.Method.IsDiscrete();
			// A discrete target keeps its master period, which is combined with the source's and
			// clipped to the constraining period. A non-discrete result with general periods loses
			// both bounds.
			if (discreteResult) {
				targetBuffer.Precision = GetDefaultPrecision();
			}
			UpdateBuffer(targetBuffer, sourceBuffer, new FactorsCache(spreadFactor), out var _, out var generalPeriods, useTargetMethod: true, considerActuals: false, 
				discreteAmount: sourceBuffer.Method.IsDiscrete(), precisionRoundMode: PPMath.RoundMode.Compensating);

			// Runs when the update produced general periods, which turns the target into a
			// discrete buffer.
			if (generalPeriods) {
				SetDiscretePeriodsCore(targetBuffer);
				if (discreteResult) {
					if (targetBuffer.Period.HasDuration) {
						if (sourceBuffer.Period.HasDuration) {
							targetBuffer.Period = targetBuffer.Period.Combine(sourceBuffer.Period).Intersect(owner.ConstrainingPeriod);
						}
						else {
							targetBuffer.AdjustMasterPeriod(owner.ConstrainingPeriod);
						}
					}
				}
				else {
					targetBuffer.Period.Start = default(TimeFrame?);
					targetBuffer.Period.End = default(TimeFrame?);
				}
			}
		}

		/// <summary>
		/// Builds a fresh buffer of per-period amounts from the source spread, scaled through the
		/// factor cache. The source's periods are built first so there is something to copy.
		/// </summary>
		internal SpreadBuffer CreateUnitsBuffer(SpreadInfo sourceSpread, FactorsCache cache) {
			var sourceBuffer = sourceSpread.GetBuffer();
			sourceSpread.EnsurePeriodsBuilt(sourceBuffer);
			var targetBuffer = NewResetBuffer(sourceBuffer);

			UpdateBuffer(targetBuffer, sourceBuffer, cache, out var _, out var generalPeriods, useTargetMethod: false,
				considerActuals: false, discreteAmount: true, precisionRoundMode: PPMath.RoundMode.Compensating);
			if (generalPeriods) {
				SetDiscretePeriodsCore(targetBuffer);
			}
			return targetBuffer;
		}

		internal SpreadBuffer CreateHeadsBuffer(SpreadInfo source, ResourceAssignmentInfo info, bool forceDiscrete = true) {
			return CreateHoursHeadsBuffer(source, info, ResourceAmountType.EquivalentHeads, forceDiscrete);
		}

		/// <summary>
		/// When the source has no amount and is not discrete, only the master info is copied, and
		/// only when not forcing discrete output. Otherwise the master period is copied, zeroes are
		/// kept, and each period is scaled by its available-hours factor.
		/// </summary>
		internal SpreadBuffer CreateHoursHeadsBuffer(SpreadInfo sourceSpread, ResourceAssignmentInfo info, ResourceAmountType type, bool forceDiscrete = false) {
			var sourceBuffer = sourceSpread.GetBuffer();
			sourceSpread.EnsurePeriodsBuilt(sourceBuffer);
			var targetBuffer = NewResetBuffer(sourceBuffer);
			// A non-discrete source with a zero amount has nothing to convert.
			if (sourceBuffer.Method.IsDiscrete() || sourceBuffer.Amount != 0) {
				CopyMasterPeriod(sourceBuffer, targetBuffer);
				targetBuffer.SetStoreZeroes();

				var factors = HoursHeadsFactorProvider(type, targetBuffer, info);
				UpdateBuffer(targetBuffer, sourceBuffer, new FactorsCache(factors), out var _, out var generalPeriods, useTargetMethod: false, 
					considerActuals: false, discreteAmount: forceDiscrete, PPMath.RoundMode.Simple);
				if (generalPeriods) {
					SetDiscretePeriodsCore(targetBuffer);
				}
			}
			else {
				// With forceDiscrete set and nothing to convert, the target stays as a reset
				// buffer.
				if (!forceDiscrete) {
					CopyMasterInfo(sourceBuffer, targetBuffer);
				}
			}
			return targetBuffer;
		}


		private protected Func<TimeFrame, double> HoursToEquivalentHeadsFactorProvider(SpreadBuffer target, ResourceAssignmentInfo source) {
			return HoursHeadsFactorProvider(ResourceAmountType.EquivalentHeads, target, source);
		}

		private protected Func<TimeFrame, double> EquivalentHeadsToHoursFactorProvider(SpreadBuffer target, ResourceAssignmentInfo source) {
			return HoursHeadsFactorProvider(ResourceAmountType.Units, target, source);
		}

		/// <summary>
		/// For Units the factor is the available hours of the period; for other types it is their
		/// reciprocal. For example, 160 available hours give 160 or 0.00625, and 0 hours give 0 in
		/// both cases, so the reciprocal is never a division by zero.
		/// </summary>
		private protected Func<TimeFrame, double> HoursHeadsFactorProvider(ResourceAmountType type, SpreadBuffer target, ResourceAssignmentInfo source) {
			var periodConverter = GetPeriodConverter(target);
			return (timescaledDate) => {
				var period = periodConverter(timescaledDate);
				var maxHours = source.GetAvailableHoursCore(period);
				return (type == ResourceAmountType.Units) ? maxHours : (maxHours == 0 ? 0 : 1 / maxHours);
			};
		}

		/// <summary>
		/// With any actuals present, the target's periods are regenerated from its own master, and
		/// the result is reported as discrete. Without actuals, the periods are only invalidated
		/// and rebuilt lazily later.
		/// </summary>
		private void UpdateBufferPeriods(SpreadBuffer target, out bool success, out bool discreteResult) {
			discreteResult = AnyActualsInternal();
			if (discreteResult) {
				success = UpdateBufferPeriods(target, ref target.Master, CopyTransformation);
			}
			else {
				target.InvalidatePeriods();
				success = true;
			}
		}

		protected virtual bool ExpandPartialTimescalePeriod() {
			return false;
		}

		private TimePeriod GetSpreadPeriod(SpreadBuffer source) {
			if (!source.IsValidSpread()) {
				throw new InvalidOperationException();
			}
			return GetSpreadPeriod(source.Period.ShiftMonths(source.FiscalOffset));
		}

		/// <summary>
		/// When expansion is on and the unit differs from the timescale, the period is widened to
		/// whole timescale periods and converted back to its own unit.
		/// </summary>
		private TimePeriod GetSpreadPeriod(TimePeriod basePeriod) {
			var result = basePeriod;
			if (ExpandPartialTimescalePeriod()) {
				var timescale = TimescaleInternal;
				if (result.Unit != timescale) {
					result = result.ConvertTo(timescale).ConvertTo(result.Unit);
				}
			}
			return result;
		}

		/// <summary>
		/// Applies the fiscal offset, expands, then removes the offset again. An undefined input
		/// stays undefined.
		/// </summary>
		private TimePeriod GetUnoffsetedSpreadPeriod(TimePeriod basePeriod) {
			if (!basePeriod.IsDefined) {
				return TimePeriod.Undefined;
			}
			var fiscalOffset = FiscalOffsetInternal;
			return GetSpreadPeriod(basePeriod.ShiftMonths(fiscalOffset)).ShiftMonths(-fiscalOffset);
		}

		/// <summary>
		/// One compensating rounder is shared across all base periods, so rounding carried from one
		/// share reaches the next. Each share is the master amount times the period factor, spread
		/// by method and curve and written from that period's start. Success is true only if every
		/// period succeeds.
		/// </summary>
		private bool UpdateBufferPeriods(SpreadBuffer target, ref SpreadBuffer.MasterInfo master, AmountTransformation transformation) {
			var rounder = new PPMath.TotalRounder(target.Precision, PPMath.RoundMode.Compensating);
			bool success = true;
			foreach (var p in GetBaseSpreadPeriods(master.Period)) {
				// The spread is generated over the expanded spread period, while the start frame
				// comes from the unexpanded base period.
				var spread = SpreadUtils.GenerateSpread(rounder.Round(master.Amount * p.Factor), GetSpreadPeriod(p.BasePeriod), target.Timescale, rounder.Precision, master.Method,
					master.Curve);
				var periods = SpreadUtils.ToPeriods(spread, p.BasePeriod.Start.Value.ConvertTo(target.Timescale));
				success &= UpdateBufferPeriods(target, periods, transformation, CanFixup(master.Method), true, target.Precision, PPMath.RoundMode.Compensating);
			}
			return success;
		}

		private static bool CanFixup(SpreadMethod method) {
			return method.IsAverage();
		}

		internal static bool UsesFYFactors(SpreadMethod method) {
			return method.IsAverage();
		}

		/// <summary>
		/// A discrete target scales every stored amount by the factor at the default precision,
		/// without fix-up and ignoring actuals. Otherwise the master total is scaled.
		/// </summary>
		internal void ApplyFactor(SpreadBuffer target, double factor) {
			if(target.Method.IsDiscrete()) {
				target.Precision = GetDefaultPrecision();
				UpdateBufferPeriods(target, target.periods, (source, dest) => source * factor, true, false, target.Precision);
			}
			else {
				ApplyTotalAmount(target.GetTotalAmount() * factor);
			}
		}

		/// <summary>
		/// Writes each transformed amount into the target. Actual periods are not written; their
		/// changes accumulate in total instead. Writes lag one step behind, so with fix-up the
		/// accumulated change is added to the next written value. For example, with A actual giving
		/// a change of 10, then B giving 20 and C giving 30, B is stored as 30 and C as 30.
		/// </summary>
		private bool UpdateBufferPeriods(SpreadBuffer target, IEnumerable<KeyValuePair<TimeFrame, double>> periods, AmountTransformation transformation, bool makeFixup,
			bool considerActuals, int precision, PPMath.RoundMode roundMode = PPMath.RoundMode.Compensating) {

			// Actuals are skipped only when the spread supports them.
			considerActuals &= SupportsActuals();
			bool first = false;
			double total = 0;
			double currValue = 0;
			double prevValue = 0;
			var rounder = new PPMath.TotalRounder(precision, roundMode);
			TimeFrame sourcePeriod = default(TimeFrame);
			var versionControler = new SpreadBuffer.VersionControler(target);

			foreach (var p in periods) {
				double oldValue = target.GetAmount(p.Key) ?? 0;
				double period = transformation(p.Value, oldValue);
				// An actual period keeps its stored amount, and only the change the transformation
				// would have made is carried forward.
				if (considerActuals && IsActualCore(p.Key)) {
					total += period - oldValue;
				}
				else {
					// The previous non-actual period is written only now, once it is known whether
					// actual changes must be folded into it.
					if (first) {
						if (makeFixup) {
							currValue += prevValue;
						}
						if (target.SetAmountCore(sourcePeriod, rounder.Round(currValue))) {
							versionControler.Increment();
						}
					}
					else {
						first = true;
					}
					currValue = period;
					sourcePeriod = p.Key;
					prevValue = total;
					total = 0;
				}
			}
			// The last pending period receives both the change carried before it and any trailing
			// actual changes.
			if (first) {
				if (makeFixup) {
					currValue += prevValue + total;
				}
				if (target.SetAmountCore(sourcePeriod, rounder.Round(currValue))) {
					versionControler.Increment();
				}
				return true;
			}
			// When every period was an actual one, the call succeeds only if the unplaced change
			// rounds to zero at this precision.
			return PPMath.Round(total, precision) == 0;
		}

		internal void CopyMasterInfo(SpreadBuffer source, SpreadBuffer target) {
			Copy(ref source.Master, target);
		}

		/// <summary>
		/// Marks the periods built, drops the curve and master info, and removes the period bounds
		/// when distribution is unsupported. Callers must build periods before calling this,
		/// because the master info is lost.
		/// </summary>
		internal void SetDiscretePeriodsCore(SpreadBuffer target) {
			target.PeriodsBuilt = true;
			SetCurveReference(ref target.Curve, null);
			target.ClearMasterInfo();
			if (!SupportsDistribution()) {
				target.Period.RemoveBounds();
			}
		}

		private bool HasOutsidePeriods() {
			return TargetHasOutsidePeriods(Buffer, Original);
		}

		/// <summary>
		/// True when the amount-enforcing range sticks out of the source's timescaled period.
		/// Otherwise the target's stored periods are checked, unless its master period fits inside
		/// or it is an empty master spread.
		/// </summary>
		private bool TargetHasOutsidePeriods(SpreadBuffer source, SpreadBuffer target) {
			var period = source.TimescaledPeriod;
			var range = GetAmountEnforcingPeriodRange();
			if (range.IsDefined && !period.Includes(range)) {
				return true;
			}
			// A non-discrete target with a zero amount cannot have stored periods, so it is not
			// built just to check.
			if (period.Includes(target.TimescaledPeriod) || !target.Method.IsDiscrete() && target.Amount == 0) {
				return false;
			}
			EnsurePeriodsBuilt(target);
			return target.HasOutsidePeriods(period);
		}

		/// <summary>
		/// Fills a data transfer object from the recalculated buffer according to the flags. The
		/// spread part, the discrete per-period part and the fiscal-year factors are each written
		/// only when their flag is set.
		/// </summary>
		internal virtual void PushContent(ref Data_Core_DTO.SpreadData target, Data.Core.CoreDataFlags flags) {
			var buffer = GetBuffer();
			if ((flags & Data.Core.CoreDataFlags.SpreadInfo) != 0) {
				target.SpreadPeriod.SetContent(buffer.Period);
				// Curve, amount and precision are written only for spread methods, and the amount
				// only when distribution is supported. Precision is cast to a byte.
				if ((target.Method = buffer.Method).IsSpread()) {
					target.CurveId = buffer.Curve?.Id;
					if(SupportsDistribution()) {
						target.Amount = buffer.Amount;
					}
					target.Precision = (byte)buffer.Precision;
				}
			}

			if ((flags & Data.Core.CoreDataFlags.Distribution) != 0 && buffer.Method.IsDiscrete()) {
				target.Periods = new Data.Core.DataContainer<Data_Core_DTO.SpreadData.Period>(buffer.periods.Count);
				foreach (var p in buffer.periods) {
					target.Periods.Add(new Data_Core_DTO.SpreadData.Period(p.Key, p.Value, IsActualInternal(p.Key)));
				}
				// Actual periods with no stored amount are written as zero entries flagged actual,
				// so they survive a round trip.
				foreach (var p in GetActualPeriodsInternal()) {
					if (!buffer.periods.Contains(p)) {
						target.Periods.Add(new Data_Core_DTO.SpreadData.Period(p, 0, true));
					}
				}
			}

			if ((flags & Data.Core.CoreDataFlags.FYFactors) != 0 && SupportsFiscalYears()) {
				foreach (var item in GetFiscalYearFactors().GetFactors()) {
					target.FiscalYearFactors.Add(new Data_Core_DTO.SpreadData.FiscalYearFactor(item.Year, item.Factor));
				}
			}
		}

		/// <summary>
		/// Recalculates if needed, then rebuilds any periods not yet built. Most readers of Buffer
		/// call this first.
		/// </summary>
		protected void EnsureValidPeriods() {
			CompleteRecalc(false);
		}

		internal void InvalidatePeriods() {
			InvalidatePeriods(Buffer, Original);
		}

		/// <summary>
		/// A null buffer or one with periods not yet built needs nothing. Periods are discarded
		/// only when the master is non-discrete, since discrete periods are the data itself and
		/// cannot be rebuilt.
		/// </summary>
		private static void InvalidatePeriods(SpreadBuffer buffer, SpreadBuffer masterSource) {
			if (buffer == null || !buffer.PeriodsBuilt) {
				return;
			}

			if (!masterSource.Method.IsDiscrete()) {
				buffer.InvalidatePeriods();
			}
		}

		/// <summary>
		/// With force set, the built periods of Original, and of the edit buffer during an edit,
		/// are discarded first. Both are then rebuilt from Original's master where needed.
		/// </summary>
		protected void RebuildPeriods(bool force) {
			var original = Original;
			var editMode = IsEditing();
			var buffer = (editMode ? Buffer : original);

			if (force) {
				InvalidatePeriods(original, original);
				if (editMode) {
					InvalidatePeriods(buffer, original);
				}
			}

			// Original is built first, because the edit buffer is built from Original's master
			// info.
			if (!original.PeriodsBuilt) {
				BuildPeriods(original);
			}
			if(!buffer.PeriodsBuilt) {
				BuildPeriods(buffer, original);
			}
		}

		internal void EnsurePeriodsBuilt(SpreadBuffer target) {
			if (target.PeriodsBuilt) {
				return;
			}
			BuildPeriods(target);
		}

		/// <summary>
		/// Generates the target's periods from the source's master info, or from its own when no
		/// source is given, and marks them built.
		/// </summary>
		private void BuildPeriods(SpreadBuffer target, SpreadBuffer source = null) {
			UpdateBufferPeriods(target, ref (source ?? target).Master, CopyTransformation);
			target.PeriodsBuilt = true;
		}


		/// <summary>
		/// A calculable spread is recalculated first. Otherwise Original's total is used even
		/// during an edit.
		/// </summary>
		internal double GetBufferTotalAmount() {
			return ((IsCalculable()) ? GetBuffer() : Original).GetTotalAmount();
		}


		/// <summary>
		/// Merges two ascending sequences into one, yielding equal items once. For example, 1,3,5
		/// and 3,4 give 1,3,4,5. Both inputs must already be sorted, or the output order is
		/// meaningless.
		/// </summary>
		protected static IEnumerable<TimeFrame> Merge(IEnumerable<TimeFrame> periodsA, IEnumerable<TimeFrame> periodsB) {
			using (var eA = periodsA.GetEnumerator())
			using (var eB = periodsB.GetEnumerator()) {
				bool moreA = eA.MoveNext();
				bool moreB = eB.MoveNext();

				while (moreA || moreB) {
					int compare =
						!moreA ? 1 :
						!moreB ? -1 : eA.Current.CompareTo(eB.Current);

					TimeFrame item = (compare <= 0) ? eA.Current : eB.Current;
					if (compare <= 0) {
						moreA = eA.MoveNext();
					}
					if (compare >= 0) {
						moreB = eB.MoveNext();
					}
					yield return item;
				}
			}
		}

		/// <summary>
		/// Same merge as above, but stored amounts win on a tie, and enforcing periods with no
		/// stored amount are yielded with 0.
		/// </summary>
		private static IEnumerable<KeyValuePair<TimeFrame, double>> Merge(SpreadBuffer buffer, IEnumerable<TimeFrame> amountEnforcingPeriods) {
			using (var eA = buffer.periods.GetEnumerator())
			using (var eB = amountEnforcingPeriods.GetEnumerator()) {
				bool moreA = eA.MoveNext();
				bool moreB = eB.MoveNext();

				while (moreA || moreB) {
					int compare =
						!moreA ? 1 :
						!moreB ? -1 : eA.Current.Key.CompareTo(eB.Current);

					KeyValuePair<TimeFrame, double> item = (compare <= 0) ? eA.Current : ToPeriod(eB.Current, 0);
					if (compare <= 0) {
						moreA = eA.MoveNext();
					}
					if (compare >= 0) {
						moreB = eB.MoveNext();
					}
					yield return item;
				}
			}
		}

		/// <summary>
		/// Stored periods are enumerated only within the window. Enforcing periods before the
		/// window are skipped, and the first one after it ends that side, which relies on them
		/// being sorted. An undefined window yields nothing.
		/// </summary>
		private static IEnumerable<KeyValuePair<TimeFrame, double>> Merge(SpreadBuffer buffer, IEnumerable<TimeFrame> amountEnforcingPeriods, TimePeriod timescaledPeriod) {
			if (!timescaledPeriod.IsDefined) {
				yield break;
			}
			using (var eA = buffer.periods.GetEnumerator(timescaledPeriod))
			using (var eB = amountEnforcingPeriods.GetEnumerator()) {
				bool moreB = eB.MoveNext();
				// Skips enforcing periods that lie before the window.
				while (moreB && !timescaledPeriod.Includes(eB.Current)) {
					moreB = eB.MoveNext();
				}

				bool moreA = eA.MoveNext();
				while (moreA || moreB) {
					int compare =
						!moreA ? 1 :
						!moreB ? -1 : eA.Current.Key.CompareTo(eB.Current);

					KeyValuePair<TimeFrame, double> item = (compare <= 0) ? eA.Current : ToPeriod(eB.Current, 0);
					if (compare <= 0) {
						moreA = eA.MoveNext();
					}
					if (compare >= 0) {
						// Stops the enforcing side at the first period outside the window.
						moreB = eB.MoveNext() && timescaledPeriod.Includes(eB.Current);
					}
					yield return item;
				}
			}
		}

		/// <summary>
		/// Rebuilds periods and merges eagerly set up sequences, but takes no scope and does no
		/// version check, so callers must hold the scope themselves.
		/// </summary>
		internal IEnumerable<KeyValuePair<TimeFrame, double>> GetIterator() {
			EnsureValidPeriods();
			return Merge(Buffer, GetAmountEnforcingPeriods());
		}

		internal IEnumerable<KeyValuePair<TimeFrame, double>> GetIterator(TimePeriod timescaledPeriod) {
			EnsureValidPeriods();
			return Merge(Buffer, GetAmountEnforcingPeriods(), timescaledPeriod);
		}

		/// <summary>
		/// The scope is taken only when enumeration starts. It is released around each yield, so
		/// the consumer's code runs unlocked. After each item it is taken again and the buffer
		/// checked, and the finally block releases it when enumeration ends or the enumerator is
		/// disposed.
		/// </summary>
		public IEnumerator<KeyValuePair<TimeFrame, double>> GetEnumerator() {
			var scope = OpenAccessibleScope();
			try {
				EnsureValidPeriods();

				var buffer = Buffer;
				var version = buffer.version;

				foreach (var p in Merge(buffer, GetAmountEnforcingPeriods())) {
					// Exited here because the consumer may run arbitrary code, including edits,
					// between items.
					scope.Exit();
					yield return p;
					scope.Enter();
					ValidateEnumerator(buffer, version);
				}
			}
			finally {
				scope.Exit();
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// Throws when the buffer was replaced, for example by entering or leaving edit mode, when
		/// its version changed, or when its periods were invalidated during enumeration.
		/// </summary>
		private void ValidateEnumerator(SpreadBuffer buffer, int version) {
			if (!ReferenceEquals(buffer, Buffer) || version != buffer.version || !buffer.PeriodsBuilt) {
				throw new InvalidOperationException("Invalid enumerator version");
			}
		}


		public bool IsAmountEnforcingPeriod(TimeFrame timescaledPeriod) {
			using (var scope = OpenAccessibleScope()) {
				EnsureIsTimescaled(timescaledPeriod);
				return IsAmountEnforcingPeriodCore(timescaledPeriod);
			}
		}

		/// <summary>
		/// By default, the amount-enforcing periods are exactly the actual periods. Subclasses may
		/// add others, and every reader and writer in this class goes through these hooks.
		/// </summary>
		protected virtual bool AnyAmountEnforcingPeriods() {
			return AnyActualsInternal();
		}

		protected virtual bool IsAmountEnforcingPeriodCore(TimeFrame timescaledPeriod) {
			return IsActualInternal(timescaledPeriod);
		}

		/// <summary>
		/// Must return periods in ascending order, because the merge routines rely on it.
		/// </summary>
		protected virtual IEnumerable<TimeFrame> GetAmountEnforcingPeriods() {
			return GetActualPeriodsInternal();
		}

		protected virtual TimePeriod GetAmountEnforcingPeriodRange() {
			return GetActualPeriodRangeInternal();
		}

		protected virtual void ClearAmountEnforcingPeriod(TimeFrame timescaledPeriod) {
			if (SupportsActuals()) {
				SetActualCore(timescaledPeriod, false);
			}
		}

		protected virtual void ClearAmountEnforcingPeriods() {
			if (SupportsActuals()) {
				ClearActualsCore();
			}
		}

		protected bool ClearAmountEnforcingPeriodsOutside(TimePeriod timescaledPeriod, Action beforeRemoveFirst) {
			return ClearAmountEnforcingPeriodsOutsideCore(timescaledPeriod, beforeRemoveFirst);
		}

		protected virtual bool ClearAmountEnforcingPeriodsOutsideCore(TimePeriod timescaledPeriod, Action beforeRemoveFirst) {
			return ClearActualsOutsideInternal(timescaledPeriod, beforeRemoveFirst);
		}

		/// <summary>
		/// The enforcing range, combined with the stored period range when the method is discrete.
		/// </summary>
		internal TimePeriod GetTimescaleBoundPeriodRange() {
			var range = GetAmountEnforcingPeriodRange();
			if (Buffer.Method.IsDiscrete()) {
				return range.Combine(Buffer.periods.Period);
			}
			return range;
		}


		/// <summary>
		/// The clone has the same concrete buffer type as the source. The curve reference is
		/// assigned through SetCurveReference before the remaining fields are copied.
		/// </summary>
		internal SpreadBuffer Clone(SpreadBuffer source) {
			return Copy(source, source.CreateNew());
		}

		internal SpreadBuffer Copy(SpreadBuffer source, SpreadBuffer target) {
			SetCurveReference(ref target.Curve, source.Curve);
			source.CopyTo(target);

			return target;
		}

		/// <summary>
		/// Creates a buffer with the proposal's current timescale, period unit and fiscal offset,
		/// then resets it.
		/// </summary>
		internal SpreadBuffer NewResetBuffer() {
			return Reset(new SpreadBuffer(TimescaleInternal, PeriodUnitInternal, FiscalOffsetInternal));
		}


		internal delegate double AmountTransformation(double source, double dest);

		/// <summary>
		/// Keeps the source amount and ignores the existing one.
		/// </summary>
		internal static AmountTransformation CopyTransformation {
			get { return (source, dest) => source; }
		}

		/// <summary>
		/// Adds the source amount to the existing one.
		/// </summary>
		internal static AmountTransformation AddTransformation {
			get { return (source, dest) => source + dest; }
		}

		internal static KeyValuePair<TimeFrame, double> ToPeriod(TimeFrame key, double value) {
			return new KeyValuePair<TimeFrame, double>(key, value);
		}

		internal void ResolveReferences(ProposalLibraryReferenceResolver resolver) {
			resolver.Resolve(GetBuffer().Curve);
		}


		/// <summary>
		/// Supplies a scaling factor per period. The single-factor constructor returns one constant
		/// for every period; every other constructor calls the provider each time.
		/// </summary>
		internal class FactorsCache {
			private bool isSingleFactor;
			private double startFactor;

			private TimePeriod fetchedFactorsPeriod;
			private double lastFetchedFactor;

			private Func<TimeFrame, double> factorProvider;

			public FactorsCache(double singleFactor) {
				this.isSingleFactor = true;
				this.startFactor = singleFactor;
			}

			/// <summary>
			/// Records a fetched range ending one frame before the start frame, along with the
			/// factor already fetched for it.
			/// </summary>
			public FactorsCache(TimeFrame startPeriod, double fetchedStartFactor, Func<TimeFrame, double> factorProvider) {
				fetchedFactorsPeriod = new TimePeriod(startPeriod.Unit, null, startPeriod - 1);
				this.lastFetchedFactor = fetchedStartFactor;
				this.factorProvider = factorProvider;
			}

			public FactorsCache(TimeFrame startPeriod, double startFactor, TimeFrame lastFetchedPeriod, double lastFetchedFactor, Func<TimeFrame, double> factorProvider) {
				fetchedFactorsPeriod = new TimePeriod(startPeriod.Unit, startPeriod, lastFetchedPeriod - 1);
				this.startFactor = startFactor;
				this.lastFetchedFactor = lastFetchedFactor;
				this.factorProvider = factorProvider;
			}

			public FactorsCache(Func<TimeFrame, double> factorProvider) {
				this.factorProvider = factorProvider;
			}

			public bool IsSingleFactor {
				get { return isSingleFactor; }
			}

			public double SingleFactor {
				get { return startFactor; }
			}

			/// <summary>
			/// A single-factor cache never calls a provider. Any other cache calls its provider
			/// once for each request.
			/// </summary>
			public double GetFactor(TimeFrame period) {
				return isSingleFactor ? startFactor : factorProvider(period);
			}
		}
	}
}
