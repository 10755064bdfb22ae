/*
 * Adds to MaterialAssignment singleton property descriptors for its manufacturing quantities and
 * money totals, plus two spread helpers. Most descriptors read straight from the entity's data
 * buffer, and the money ones call GetTotalCost, GetExtendedListPrice or GetTotalPrice in the
 * parent proposal's currency. SpreadInfo stands for one input mode's distribution: while the
 * entity's InputMode equals that mode it edits dataBuffer.Spread directly; otherwise it is
 * calculated into calcSpreadBuffer from a clone of the stored spread scaled to the owner's amount,
 * and Activate makes it the stored one. ResourceSpreadInfo is always calculated, building a units
 * spread from the direct spread and cost factors and a heads spread from the units spread.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Материал в проекте
	/// </summary>
	public sealed partial class MaterialAssignment : BusinessEntity<Proposal, MaterialAssignmentCollection, MaterialAssignment,
			MaterialAssignmentData, MaterialAssignmentDataBuffer, MaterialAssignmentEditContext>.BMObject,
		IBaseMaterial, ITaskInfoProvider, IResourceAssignment, IFlexShiftTarget, ICopyable<MaterialAssignment>, IProposalCurrencyChangeTarget, ILibraryReferenceContainer
	{
		/// <summary>
		/// Дескриптор свойства AdjUpgradeQty
		/// </summary>
		public sealed partial class AdjUpgradeQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment>
		{
			/// <inheritdoc />
			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => true;

			/// <inheritdoc />
			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) => component.dataBuffer.AdjUpgradeQty;

			/// <summary>
			/// Single shared instance; the descriptor keeps no per-entity state because every
			/// accessor receives the MaterialAssignment as an argument.
			/// </summary>
			private static readonly AdjUpgradeQtyProperty sharedDescriptor = new AdjUpgradeQtyProperty();

		}

		/// <summary>
		/// Дескриптор свойства MfgYieldPercent
		/// </summary>
		public sealed class MfgYieldPercentProperty : BODecimalPropertyDescriptor<MaterialAssignment>
		{
			/// <summary>
			/// Получить дескриптор
			/// </summary>
			/// <returns>Дескриптор</returns>
			[DebuggerStepThrough]
			public static MfgYieldPercentProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// Private so instances come only through GetDescriptor; the id passed to the base is
			/// PropertyIds.MfgYieldFactor, which is what identifies this descriptor elsewhere.
			/// </summary>
			private MfgYieldPercentProperty() : base(PropertyIds.MfgYieldFactor)
			{
			}

			/// <inheritdoc />
			protected override int? CoreGetPrecision(IComponentContext context) => 6;

			/// <inheritdoc />
			protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, 1, RangeBounds.IncludeMax);

			/// <inheritdoc />
			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) => component.dataBuffer.MfgYieldPercent;

			/// <inheritdoc />
			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<double> value)
			{
				// The declared range allows values up to and including 1 with the lower bound left
				// open, so the value is a fraction. The buffer is written before
				// OnQuantityDataChanged runs, so whatever that call triggers already sees the new
				// yield.
				component.dataBuffer.MfgYieldPercent = value.Value;
				component.OnQuantityDataChanged();
			}

			/// <summary>
			/// Static readonly initializer; it runs before GetDescriptor can first return it, so
			/// callers never get null.
			/// </summary>
			private static readonly MfgYieldPercentProperty sharedDescriptor = new MfgYieldPercentProperty();
		}

		/// <summary>
		/// Дескриптор свойства MfgYieldQty
		/// </summary>
		public sealed class MfgYieldQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment>
		{
			/// <summary>
			/// Получить дескриптор
			/// </summary>
			/// <returns>Дескриптор</returns>
			[DebuggerStepThrough]
			public static MfgYieldQtyProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// No CoreSetValue here, so this quantity is only read from the buffer; its precision
			/// follows the workspace's MaterialQtyPrecision setting, like the other quantity
			/// descriptors.
			/// </summary>
			private MfgYieldQtyProperty() : base(PropertyIds.MfgYieldQty)
			{
			}

			/// <inheritdoc />
			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => true;

			/// <inheritdoc />
			protected override int? CoreGetPrecision(IComponentContext context) => context.Workspace.SystemSettings.MaterialQtyPrecision;

			/// <inheritdoc />
			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) => component.dataBuffer.MfgYieldQty;

			/// <summary>
			/// Shared singleton, created once per type.
			/// </summary>
			private static readonly MfgYieldQtyProperty sharedDescriptor = new MfgYieldQtyProperty();

		}

		/// <summary>
		/// Дескриптор свойства MfgStartQty
		/// </summary>
		public sealed class MfgStartQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment>
		{
			/// <summary>
			/// Получить дескриптор
			/// </summary>
			/// <returns>Дескриптор</returns>
			[DebuggerStepThrough]
			public static MfgStartQtyProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// Read-only and calculable like MfgYieldQty, with the same workspace precision.
			/// </summary>
			private MfgStartQtyProperty() : base(PropertyIds.MfgStartQty)
			{
			}

			/// <inheritdoc />
			protected override int? CoreGetPrecision(IComponentContext context) => context.Workspace.SystemSettings.MaterialQtyPrecision;

			/// <inheritdoc />
			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => true;

			/// <inheritdoc />
			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) => component.dataBuffer.MfgStartQty;

			private static readonly MfgStartQtyProperty sharedDescriptor = new MfgStartQtyProperty();

		}

		/// <summary>
		/// Дескриптор свойства DestructiveEvalQty
		/// </summary>
		public sealed class DestructiveEvalQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment>
		{
			/// <summary>
			/// Получить дескриптор
			/// </summary>
			/// <returns>Дескриптор</returns>
			[DebuggerStepThrough]
			public static DestructiveEvalQtyProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// The range is 0 with no upper limit, both bounds inclusive, so 0 is accepted and
			/// negative counts are not.
			/// </summary>
			private DestructiveEvalQtyProperty() : base(PropertyIds.DestructiveEvalQty)
			{
			}

			/// <inheritdoc />
			protected override int? CoreGetPrecision(IComponentContext context) => context.Workspace.SystemSettings.MaterialQtyPrecision;

			/// <inheritdoc />
			protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, null, RangeBounds.Inclusive);

			/// <inheritdoc />
			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) => component.dataBuffer.DestructiveEvalQty;

			/// <inheritdoc />
			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<double> value)
			{
				// Same order as the yield setter: store first, then notify, so dependent quantity
				// data is recomputed from the new count.
				component.dataBuffer.DestructiveEvalQty = value.Value;
				component.OnQuantityDataChanged();
			}

			/// <summary>
			/// Shared singleton for this descriptor.
			/// </summary>
			private static readonly DestructiveEvalQtyProperty sharedDescriptor = new DestructiveEvalQtyProperty();

		}

		/// <summary>
		/// Дескриптор свойства TotalMfgStartQty
		/// </summary>
		public sealed class TotalMfgStartQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment>
		{
			/// <summary>
			/// Получить дескриптор
			/// </summary>
			/// <returns>Дескриптор</returns>
			[DebuggerStepThrough]
			public static TotalMfgStartQtyProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// Read-only; the value is whatever total the entity has already stored in
			/// dataBuffer.TotalMfgStartQty.
			/// </summary>
			private TotalMfgStartQtyProperty() : base(PropertyIds.TotalMfgStartQty)
			{
			}

			/// <inheritdoc />
			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => true;

			/// <inheritdoc />
			protected override int? CoreGetPrecision(IComponentContext context) => context.Workspace.SystemSettings.MaterialQtyPrecision;

			/// <inheritdoc />
			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) => component.dataBuffer.TotalMfgStartQty;

			private static readonly TotalMfgStartQtyProperty sharedDescriptor = new TotalMfgStartQtyProperty();

		}

		/// <summary>
		/// Дескриптор свойства TotalCost
		/// </summary>
		public sealed class TotalCostProperty : BODecimalPropertyDescriptor<MaterialAssignment>
		{
			/// <summary>
			/// Получить дескриптор
			/// </summary>
			/// <returns>Дескриптор</returns>
			[DebuggerStepThrough]
			public static TotalCostProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// The value is computed by GetTotalCost on each read rather than held in the buffer,
			/// and is reported in the parent proposal's currency.
			/// </summary>
			private TotalCostProperty() : base(PropertyIds.TotalCost)
			{
			}

			/// <inheritdoc />
			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => true;

			/// <inheritdoc />
			protected override Optional<Currency> CoreGetCurrency(MaterialAssignment component) => component.ParentProposal.Currency;

			/// <inheritdoc />
			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) => component.GetTotalCost();

			private static readonly TotalCostProperty sharedDescriptor = new TotalCostProperty();

		}

		/// <summary>
		/// Дескриптор свойства ExtendedListPrice
		/// </summary>
		public sealed class ExtendedListPriceProperty : BODecimalPropertyDescriptor<MaterialAssignment>
		{
			/// <summary>
			/// Получить дескриптор
			/// </summary>
			/// <returns>Дескриптор</returns>
			public static ExtendedListPriceProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// Same pattern as TotalCost: computed by GetExtendedListPrice and reported in the
			/// proposal currency.
			/// </summary>
			private ExtendedListPriceProperty() : base(PropertyIds.ExtendedListPrice)
			{
			}

			/// <inheritdoc />
			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => true;

			/// <inheritdoc />
			protected override Optional<Currency> CoreGetCurrency(MaterialAssignment component) => component.ParentProposal.Currency;

			/// <inheritdoc />
			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) => component.GetExtendedListPrice();

			private static readonly ExtendedListPriceProperty sharedDescriptor = new ExtendedListPriceProperty();

		}

		/// <summary>
		/// Дескриптор свойства TotalPrice
		/// </summary>
		public sealed class TotalPriceProperty : BODecimalPropertyDescriptor<MaterialAssignment>
		{
			/// <summary>
			/// Получить дескриптор
			/// </summary>
			/// <returns>Дескриптор</returns>
			public static TotalPriceProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// Marked undefined when the proposal has no Algorithm or its TotalPriceElement is
			/// null; the ?. operator makes both cases compare equal to null.
			/// </summary>
			private TotalPriceProperty() : base(PropertyIds.TotalPrice)
			{
			}

			/// <inheritdoc />
			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => true;

			/// <inheritdoc />
			protected override Optional<Currency> CoreGetCurrency(MaterialAssignment component) => component.ParentProposal.Currency;

			/// <inheritdoc />
			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) =>
				context.Proposal.Algorithm?.TotalPriceElement == null;

			/// <inheritdoc />
			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) => component.GetTotalPrice().ToPropertyValue();

			/// <summary>
			/// Shared singleton for this descriptor.
			/// </summary>
			private static readonly TotalPriceProperty sharedDescriptor = new TotalPriceProperty();

		}

		/// <summary>
		/// Информация о распределении
		/// </summary>
		public sealed class SpreadInfo : ProPricer.Model.General.SpreadInfo
		{
			/// <summary>
			/// Режим ввода
			/// </summary>
			private MaterialAssignmentInputMode inputMode;

			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="owner">Владелец</param>
			/// <param name="inputMode">Режим ввода</param>
			internal SpreadInfo(MaterialAssignment owner, MaterialAssignmentInputMode inputMode) : base(owner)
			{
				// Fixed for the lifetime of this object; comparing it with the owner's current
				// InputMode decides whether this spread is the stored one or a calculated one.
				this.inputMode = inputMode;
			}

			/// <summary>
			/// Владелец распределения
			/// </summary>
			public new MaterialAssignment Owner => (MaterialAssignment)owner;

			/// <inheritdoc />
			internal override SpreadBuffer Original
			{
				get
				{
					var source = Owner;
					// When the modes match, the stored spread is the source; otherwise
					// calcSpreadBuffer, which CalculateCore fills and InvalidateCalculation sets
					// back to null.
					return source.dataBuffer.InputMode == inputMode ? source.dataBuffer.Spread : source.calcSpreadBuffer;
				}
			}

			/// <inheritdoc />
			protected override void OnBeforeEdit()
			{
				// Activating first turns a calculated spread into the stored one, so the edit that
				// follows changes real data rather than a throwaway clone.
				Activate();

				var source = Owner;
				// Editing a non-root owner's spread clears its LinkSpreadCore flag.
				if (!source.IsRoot())
					source.LinkSpreadCore = false;
			}

			/// <inheritdoc />
			protected override void OnMasterChanged()
			{
				var source = Owner;
				// For non-root owners a master change both clears the link and forces adjustment,
				// even in Distribution mode.
				bool resetLink = !source.IsRoot();
				if (resetLink)
					source.LinkSpreadCore = false;
				// Example: a root owner in Distribution mode is left unchanged; the same owner in
				// Direct mode, or any non-root owner, is rescaled to GetOwnersAmount.
				if (inputMode == MaterialAssignmentInputMode.Direct || resetLink)
					AdjustToOwnersAmount();
			}

			/// <inheritdoc />
			protected override void OnTotalAmountChanged()
			{
				// Only a stored spread pushes its total back into the entity; a calculated one is
				// itself derived from the entity's amounts.
				if (IsCalculable())
					return;
				var source = Owner;
				if (inputMode == MaterialAssignmentInputMode.Distribution)
				{
					// In Distribution mode the spread's total becomes ShipQty, and the quantity
					// change is then announced so dependent totals follow.
					source.dataBuffer.ShipQty = Buffer.GetTotalAmount();
					source.OnQuantityDataChanged();
				}
			}

			/// <inheritdoc />
			internal override SpreadEditContext EditContext
			{
				// The edit context lives on the owner's edit context, so SpreadInfo objects for
				// different input modes share one slot; Activate clears it when it is occupied.
				get => Owner.EditContext.SpreadEditContext;
				set => Owner.EditContext.SpreadEditContext = value;
			}

			/// <inheritdoc />
			internal override bool IsUndefinedCore() => !Owner.HasTask();

			/// <inheritdoc />
			protected override bool IsCalculable(BOPropertyDescriptor<ProPricer.Model.General.SpreadInfo> descriptor) =>
				descriptor.Id == PropertyIds.SpreadAmount && IsSpreadAmountCalculable();

			/// <inheritdoc />
			protected override bool IsReadOnlyCore(BOPropertyDescriptor<ProPricer.Model.General.SpreadInfo> descriptor) =>
				descriptor.Id == PropertyIds.Decimals || IsCalculable(descriptor);

			/// <inheritdoc />
			protected override int GetDefaultPrecision() => Owner.GetQtyPrecision();

			/// <inheritdoc />
			public override bool IsReadOnly() => false;

			/// <inheritdoc />
			protected override bool IsCalculable() => Owner.dataBuffer.InputMode != inputMode;

			/// <inheritdoc />
			protected override void InvalidateCalculation() => Owner.calcSpreadBuffer = null;

			/// <inheritdoc />
			protected override void CalculateCore()
			{
				var source = Owner;
				// A clone is taken so that scaling the calculated copy never alters the stored
				// spread buffer.
				source.calcSpreadBuffer = source.dataBuffer.Spread.Clone();
				// Without a task the clone keeps the stored amounts unscaled.
				if (source.HasTask())
					ApplyOwnersAmount();
			}

			/// <inheritdoc />
			protected override void OnEditCommited()
			{
				// A committed edit makes any calculated copy out of date, so it is dropped and
				// rebuilt on next use.
				Owner.calcSpreadBuffer = null;
				// Fiscal year factors are cleared after committing a stored spread whose method is
				// discrete.
				if (!IsCalculable() && Buffer.Method.IsDiscrete())
					ClearFiscalYearFactorsCore();
			}

			/// <inheritdoc />
			internal override void InitializeNew()
			{
				// A calculated spread is not initialized itself; the call goes to the owner's
				// Spread object instead.
				if (IsCalculable())
					Owner.Spread.InitializeNew();
				else
					base.InitializeNew();
			}

			/// <inheritdoc />
			protected override void UndoCore()
			{
				if (IsCalculable())
					Owner.Spread.UndoCore();
				else
				{
					var source = Owner;
					// Undo restores the stored spread by copying from the spread in the edit
					// context's original data buffer.
					Copy(source.editContext.OriginalDataBuffer.Spread, source.dataBuffer.Spread);
				}
			}

			/// <inheritdoc />
			internal override bool ShouldClearValuesOutsidePeriod() => IsSpreadAmountCalculable() || base.ShouldClearValuesOutsidePeriod();

			/// <summary>
			/// Применить режим проектирования
			/// </summary>
			internal void ApplyOwnersAmount() => ApplyTotalAmount(GetOwnersAmount());

			/// <summary>
			/// Подогнать к режиму проектирования
			/// </summary>
			internal void AdjustToOwnersAmount() => AdjustToTotal(GetOwnersAmount(), false);

			private double GetOwnersAmount()
			{
				var source = Owner;
				// Direct mode scales to TotalMfgStartQty; any other mode scales to TotalShipQty.
				return inputMode == MaterialAssignmentInputMode.Direct ? source.dataBuffer.TotalMfgStartQty : source.dataBuffer.TotalShipQty;
			}

			/// <summary>
			/// Активировать объект для редактирования/чтения
			/// </summary>
			internal void Activate()
			{
				// Does nothing when this mode is already the stored one.
				if (!IsCalculable())
					return;
				var source = Owner;
				// Any open spread edit context belongs to the other mode, so it is cleared before
				// switching.
				if (source.editContext.SpreadEditContext != null)
					ClearEditContext();
				// Recalc fills calcSpreadBuffer; it is captured and the field cleared so the
				// buffer is not kept both as the calculated copy and as the stored spread.
				Recalc(false);
				var calcBuffer = source.calcSpreadBuffer;
				source.calcSpreadBuffer = null;
				// After this assignment IsCalculable returns false, so later calls treat this
				// object as the stored spread.
				source.dataBuffer.InputMode = inputMode;
				// Runs while dataBuffer.Spread still holds the old buffer, because it takes that
				// buffer's Curve by reference together with the new buffer's curve; only then is
				// the stored spread replaced.
				SetCurveReference(ref source.dataBuffer.Spread.Curve, calcBuffer.Curve);
				source.dataBuffer.Spread = calcBuffer;
			}

			/// <summary>
			/// SpreadAmount counts as calculated in Direct mode or for non-root owners; this also
			/// makes it read-only and causes values outside the period to be cleared.
			/// </summary>
			private bool IsSpreadAmountCalculable() => inputMode == MaterialAssignmentInputMode.Direct || !Owner.IsRoot();

			/// <inheritdoc />
			protected override bool SupportsFiscalYearsCore() => true;

			/// <inheritdoc />
			internal override void ClearFiscalYearFactorsCore()
			{
				// Factors live in the owner's data buffer, shared with ResourceSpreadInfo, which
				// reads the same FYFactors.
				Owner.dataBuffer.FYFactors.Clear();
				// Rules are invalidated only during an edit, when the fiscal year factor
				// properties can be shown as changed.
				if (IsEditing())
					InvalidateRules(PropertyIds.FiscalYearFactor);
			}

			/// <inheritdoc />
			protected override double GetFiscalYearFactorCore(int fiscalYear) => Owner.dataBuffer.FYFactors[fiscalYear];

			/// <inheritdoc />
			protected override void SetFiscalYearFactorCore(int fiscalYear, double factor) => Owner.dataBuffer.FYFactors[fiscalYear] = factor;

			/// <inheritdoc />
			protected override void OnFiscalYearFactorPropertySet()
			{
				var owner = Owner;
				// Setting a factor on a non-root owner clears LinkFYFactorsCore, just as editing
				// the spread clears LinkSpreadCore.
				if (!owner.IsRoot())
					owner.LinkFYFactorsCore = false;
			}

			/// <inheritdoc />
			internal override FYFactorsHolder GetFiscalYearFactors() => Owner.dataBuffer.FYFactors;
		}

		/// <summary>
		/// Информация о распределении ресурсов
		/// </summary>
		public sealed class ResourceSpreadInfo : ProPricer.Model.General.ResourceSpreadInfo
		{
			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="owner">Объект - владелец</param>
			/// <param name="amountType">Тип суммы</param>
			internal ResourceSpreadInfo(MaterialAssignment owner, ResourceAmountType amountType) : base(owner, amountType)
			{
			}

			/// <summary>
			/// Владелец
			/// </summary>
			new MaterialAssignment Owner => (MaterialAssignment)owner;

			/// <inheritdoc />
			internal override SpreadBuffer Original => amountType == ResourceAmountType.Units ? Owner.unitSpreadBuffer : Owner.headSpreadBuffer;

			/// <inheritdoc />
			internal override SpreadEditContext EditContext
			{
				// Resource spreads are always calculated and never edited, so any access to an
				// edit context throws.
				get => throw new InvalidOperationException();
				set => throw new InvalidOperationException();
			}

			/// <inheritdoc />
			protected override bool IsCalculable() => true;

			/// <inheritdoc />
			internal override bool IsUndefinedCore() => !Owner.HasTask() || base.IsUndefinedCore();

			/// <inheritdoc />
			protected override RateType GetRateType() => Owner.InternalRateType;

			/// <inheritdoc />
			protected override int GetDefaultPrecision() => -1;

			/// <inheritdoc />
			protected override void CalculateCore()
			{
				var source = Owner;
				// Units come from the direct spread times per-period cost factors; heads come from
				// the units spread, not the direct spread.
				if (amountType == ResourceAmountType.Units)
					source.unitSpreadBuffer = CreateUnitsBuffer(source.DirectSpread, GetUnitFactors(source));
				else
					source.headSpreadBuffer = CreateHeadsBuffer(source.UnitsSpread, source.ResourceAssignmentInfo, true);
			}

			private static FactorsCache GetUnitFactors(MaterialAssignment source)
			{
				// The rate provider decides whether one conversion rate applies to all periods or
				// each period has its own.
				var rateProvider = ProposalExchangeRateProvider.GetInstance(source);
				if (rateProvider.IsConstant)
				{
					// With a constant rate, per-period escalation yields each period's cost times
					// that rate.
					double baseRate = rateProvider.ConstantRate;
					// Without per-period escalation this branch uses one factor, GetUnitCost, the
					// same for every period.
					return source.dataBuffer.PerPeriodEscalationFactors()
						? new FactorsCache(period => source.GetPeriodCost(period) * baseRate)
						: new FactorsCache(source.GetUnitCost());
				}
				// With varying rates and per-period escalation, each period's cost is multiplied
				// by that period's own rate.
				if (source.dataBuffer.PerPeriodEscalationFactors())
					return new FactorsCache(period => source.GetPeriodCost(period) * rateProvider.GetRate(period));
				// Computed once outside the lambda; example: base 10, escalation 1.1, target 1,
				// volume 0.9 gives 9.9, and a period with rate 2 gets the factor 19.8.
				double unitCost = source.GetBaseUnitCostValue() * source.dataBuffer.GetEscalationFactor() * source.dataBuffer.GetTargetFactor()
					* source.dataBuffer.GetVolumeFactor();
				return new FactorsCache(period => unitCost * rateProvider.GetRate(period));
			}

			/// <inheritdoc />
			protected override void InvalidateCalculation() => Owner.InvalidateResourceSpreads();

			/// <inheritdoc />
			protected override bool SupportsFiscalYearsCore() => true;

			/// <inheritdoc />
			protected override double GetFiscalYearFactorCore(int fiscalYear) => Owner.dataBuffer.FYFactors[fiscalYear];

			/// <inheritdoc />
			internal override FYFactorsHolder GetFiscalYearFactors() => Owner.dataBuffer.FYFactors;
		}
	}
}
