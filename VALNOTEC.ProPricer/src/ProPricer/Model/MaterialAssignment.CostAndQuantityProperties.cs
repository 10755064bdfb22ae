/*
 * Defines the property descriptors that the MaterialAssignment business object exposes for its
 * comments, currency, cost factors, computed unit values, cost source and rule, and quantities.
 * Each descriptor is a singleton: its constructor is private and GetDescriptor returns one shared
 * static instance. Its overrides read and write the component's dataBuffer and decide, per
 * assignment, whether the property is undefined, read-only, calculable or required, and what range
 * and precision it has. Several setters write the buffer first and then call back into the
 * assignment (InvalidateCosts, ResetFactors, ClearCostInfo, ClearCostRuleInfo, SetDirectMode,
 * OnQuantityDataChanged). Cost-related descriptors report themselves undefined whenever the buffer
 * is not a cost provider.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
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
  /// Material Assignment
  /// </summary>
  public sealed partial class MaterialAssignment : BusinessEntity<Proposal, MaterialAssignmentCollection, MaterialAssignment, MaterialAssignmentData, MaterialAssignmentDataBuffer, MaterialAssignmentEditContext>.BMObject, IBaseMaterial, IResourceAssignmentSource, IResourceAssignment, IFlexShiftTarget, ICopyable<MaterialAssignment>, IProposalCurrencyChangeTarget, ILibraryReferenceContainer {
		#region BOCommentsProperty (internal)

	  /// <exclude />
    public sealed class CommentsProperty : BOCommentsPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static CommentsProperty GetDescriptor() {
        // Returns the one instance built by the static field initializer below, so every caller
        // gets the same descriptor object.
        return sharedDescriptor;
      }
      #region private

      /// <summary>
      /// The private constructor keeps the static field as the only instance of this descriptor.
      /// </summary>
      CommentsProperty() {
      }

      private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();

      /// <inheritdoc />
      protected override BOPropertyValue<string> CoreGetValue(MaterialAssignment component) {
        // Reads the stored text directly, with no cost-provider check, unlike the cost descriptors
        // further down.
        return component.dataBuffer.Comments;
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<string> value) {
        // Writes only the buffer; unlike the currency and cost setters, it makes none of the
        // follow-up calls that invalidate or clear cost data.
        component.dataBuffer.Comments = value.Value;
      }
      #endregion
    }

		#endregion
		#region BOCurrencyProperty (internal)

	  /// <exclude />
    public sealed class CurrencyProperty : BOProposalCurrencyPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      public static CurrencyProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      /// <summary>
      /// Passes null to the base constructor instead of a PropertyIds entry; UnitCostProperty does
      /// the same.
      /// </summary>
      CurrencyProperty() : base(null) {
      }

      private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();

      /// <inheritdoc />
      protected override bool CoreIsUndefined(MaterialAssignment component) {
        // Currency counts as undefined for any assignment whose buffer is not a cost provider.
        // BaseUnitCost, EscalationFactor, TargetFactor and VolumeFactor use the same test.
        return !component.dataBuffer.IsCostProvider();
      }

      /// <inheritdoc />
      protected override Currency GetValueCore(MaterialAssignment component) {
        return component.dataBuffer.Currency;
      }

      /// <inheritdoc />
      protected override Currency GetActualValueCore(MaterialAssignment component) {
        // Matches CoreIsUndefined: a non-cost-provider yields null as the actual currency, and
        // otherwise the base class resolves it.
        return component.dataBuffer.IsCostProvider() ? base.GetActualValueCore(component) : null;
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<Currency> value) {
        // The new currency is stored first, so the invalidation and clearing calls that follow act
        // on the updated buffer.
        component.dataBuffer.Currency = value.Value;
        // Marks computed costs as stale so that later reads reflect the new currency.
        component.InvalidateCosts();
        // Drops stored cost information along with the rule information on the next line. Both
        // calls pass the same (true, false) arguments that the base unit cost setter uses.
        component.ClearCostInfo(true, false);
        component.ClearCostRuleInfo(true, false);
      }
      #endregion
    }

		#endregion
		#region BaseUnitCostProperty (internal)

	  /// <exclude />
    public sealed class BaseUnitCostProperty : BOUnitCostPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      public static BaseUnitCostProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      BaseUnitCostProperty() : base(PropertyIds.BaseUnitCost) {
      }

      private static readonly BaseUnitCostProperty sharedDescriptor = new BaseUnitCostProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

      /// <inheritdoc />
      protected override bool CoreIsUndefined(MaterialAssignment component) {
        return !component.dataBuffer.IsCostProvider();
      }

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
        // Marked dynamic at context level. The per-component override returns false, so individual
        // assignments stay editable.
        return BOPropertyAttribute.Dynamic(true);
      }

      /// <inheritdoc />
      protected override bool CoreIsReadOnly(MaterialAssignment component) {
        return false;
      }

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) {
        // Base unit cost is always required, whatever the context.
        return true;
      }

      /// <inheritdoc />
      protected override Optional<Currency> CoreGetCurrency(MaterialAssignment component) {
        // Uses the assignment's own Currency. UnitCost, UnitListCost and UnitPrice use the parent
        // proposal's currency instead.
        return component.Currency;
      }

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        // The value comes from the assignment's GetBaseUnitCostValue rather than straight from the
        // buffer.
        return component.GetBaseUnitCostValue();
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<double> value) {
        // Stores the new cost through the assignment. It then resets factors and clears cost and
        // rule info in that order, matching the clearing done by the currency setter.
        component.SetBaseUnitCost(value.Value);
        component.ResetFactors();
        component.ClearCostInfo(true, false);
        component.ClearCostRuleInfo(true, false);
      }
      #endregion
    }

		#endregion
		#region EscalationFactorProperty (internal)

    public sealed class EscalationFactorProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static EscalationFactorProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      EscalationFactorProperty() : base(PropertyIds.EscalationFactor) {
      }

      private static readonly EscalationFactorProperty sharedDescriptor = new EscalationFactorProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

      /// <inheritdoc />
      protected override bool CoreIsUndefined(MaterialAssignment component) {
        return !component.dataBuffer.IsCostProvider();
      }

      /// <inheritdoc />
      protected override ValueRange<double> CoreGetRange(MaterialAssignment component) {
        // The range comes from the shared DataConstants.EscalationRateRange, not the fixed 0–100
        // range that the target and volume factors use.
        return DataConstants.EscalationRateRange;
      }

      /// <inheritdoc />
      protected override int? CoreGetPrecision(IComponentContext context) => 6;

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
        return BOPropertyAttribute.Dynamic(true);
      }

      /// <inheritdoc />
      protected override bool CoreIsCalculable(MaterialAssignment component) {
        // The factor is calculable exactly when the buffer reports per-period escalation factors.
        return component.dataBuffer.PerPeriodEscalationFactors();
      }

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
        return BOPropertyAttribute.Dynamic(true);
      }

      /// <inheritdoc />
      protected override bool CoreIsReadOnly(MaterialAssignment component) {
        return false;
      }

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
      	// Reads through the assignment's GetEscalationFactor instead of the buffer.
      	return component.GetEscalationFactor();
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<double> value) {
      	// ToNullable lets a cleared value reach SetEscalationFactor as null. Target and volume
      	// factors instead replace null with 1.
      	component.SetEscalationFactor(value.ToNullable());
      }
      #endregion
    }

		#endregion
		#region TargetFactorProperty (internal)

    public sealed class TargetFactorProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static TargetFactorProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      TargetFactorProperty() : base(PropertyIds.TargetFactor) {
      }

      private static readonly TargetFactorProperty sharedDescriptor = new TargetFactorProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

      /// <inheritdoc />
      protected override bool CoreIsUndefined(MaterialAssignment component) {
        return !component.dataBuffer.IsCostProvider();
      }

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
        return BOPropertyAttribute.Dynamic(true);
      }

      /// <inheritdoc />
      protected override bool CoreIsReadOnly(MaterialAssignment component) {
        return false;
      }

      /// <inheritdoc />
      protected override ValueRange<double> CoreGetRange(MaterialAssignment component) {
        // Both bounds are inclusive, so 0 and 100 are accepted and 100.000001 is out of range.
        return Range(0, 100, RangeBounds.Inclusive);
      }

      /// <inheritdoc />
      protected override int? CoreGetPrecision(IComponentContext context) => 6;

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        // Reads through the buffer's GetTargetFactor accessor rather than the raw TargetFactor
        // field that the setter writes.
        return component.dataBuffer.GetTargetFactor();
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<double> value) {
        // A cleared value is stored as 1, so clearing the factor gives 1.0, not 0. Costs are then
        // invalidated so they recompute with the new factor.
        component.dataBuffer.TargetFactor = value.ToNullable() ?? 1d;
        component.InvalidateCosts();
      }
      #endregion
    }

		#endregion
		#region VolumeFactorProperty (internal)

    public sealed class VolumeFactorProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static VolumeFactorProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      VolumeFactorProperty() : base(PropertyIds.VolumeFactor) {
      }

      private static readonly VolumeFactorProperty sharedDescriptor = new VolumeFactorProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

      /// <inheritdoc />
      protected override bool CoreIsUndefined(MaterialAssignment component) {
        return !component.dataBuffer.IsCostProvider();
      }

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
        return BOPropertyAttribute.Dynamic(true);
      }

      /// <inheritdoc />
      protected override bool CoreIsReadOnly(MaterialAssignment component) {
        return false;
      }

      /// <inheritdoc />
      protected override ValueRange<double> CoreGetRange(MaterialAssignment component) {
        // Same inclusive 0–100 range as the target factor.
        return Range(0, 100, RangeBounds.Inclusive);
      }

      /// <inheritdoc />
      protected override int? CoreGetPrecision(IComponentContext context) => 6;

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        // Reads through the buffer's GetVolumeFactor accessor; the setter writes the VolumeFactor
        // field.
        return component.dataBuffer.GetVolumeFactor();
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<double> value) {
        // A cleared value becomes 1, for example null is stored as 1.0. InvalidateCosts follows so
        // that computed costs pick up the change.
        component.dataBuffer.VolumeFactor = value.ToNullable() ?? 1d;
        component.InvalidateCosts();
      }
      #endregion
    }

		#endregion
		#region UnitCostProperty (internal)

	  /// <exclude />
    public sealed class UnitCostProperty : BOUnitCostPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      public static UnitCostProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      UnitCostProperty() : base(null) {
      }

      private static readonly UnitCostProperty sharedDescriptor = new UnitCostProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
        // Always calculable. This descriptor defines no CoreSetValue, so the value is only ever
        // produced by the assignment's GetUnitCost.
        return true;
      }

      /// <inheritdoc />
      protected override Optional<Currency> CoreGetCurrency(MaterialAssignment component) {
        // Unit cost is expressed in the parent proposal's currency, not the assignment's own
        // Currency.
        return component.ParentProposal.Currency;
      }

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        // Computed by the assignment.
        return component.GetUnitCost();
      }
      #endregion
    }

		#endregion
		#region UnitListCostProperty (internal)

	  /// <exclude />
    public sealed class UnitListCostProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      public static UnitListCostProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      UnitListCostProperty() : base(PropertyIds.UnitListCost) {
      }

      private static readonly UnitListCostProperty sharedDescriptor = new UnitListCostProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
        // Always calculable and has no setter here. The value comes from the assignment's
        // GetUnitListCost.
        return true;
      }

      /// <inheritdoc />
      protected override Optional<Currency> CoreGetCurrency(MaterialAssignment component) {
        // Uses the parent proposal's currency, like UnitCost and UnitPrice.
        return component.ParentProposal.Currency;
      }

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        // ToPropertyValue converts the computed list cost into the descriptor's value type.
        return component.GetUnitListCost().ToPropertyValue();
      }
      #endregion
    }

		#endregion
		#region UnitPriceProperty (internal)

	  /// <exclude />
    public sealed class UnitPriceProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      public static UnitPriceProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      UnitPriceProperty() : base(PropertyIds.UnitPrice) {
      }

      private static readonly UnitPriceProperty sharedDescriptor = new UnitPriceProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
        // Always calculable. The value is computed by GetUnitPrice, and this descriptor defines no
        // setter.
        return true;
      }

      /// <inheritdoc />
      protected override Optional<Currency> CoreGetCurrency(MaterialAssignment component) {
        return component.ParentProposal.Currency;
      }

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => context.Proposal.Algorithm?.TotalPriceElement == null;

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        return component.GetUnitPrice().ToPropertyValue();
      }
      #endregion
    }

		#endregion
		#region CostSourceProperty (internal)

    public sealed class CostSourceProperty : BODescriptionPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static CostSourceProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      CostSourceProperty() : base(PropertyIds.CostSource) {
      }

      private static readonly CostSourceProperty sharedDescriptor = new CostSourceProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

      /// <inheritdoc />
      protected override bool CoreIsCalculable(MaterialAssignment component) {
        // The cost source counts as calculable only while a material cost source object is linked.
        return component.dataBuffer.MatCostSource != null;
      }

      /// <inheritdoc />
      protected override BOPropertyValue<string> CoreGetValue(MaterialAssignment component) {
        // With a linked MatCostSource the text is generated by GetCostSourceText. Otherwise the
        // free text stored in CostSource is shown.
        return CoreIsCalculable(component) ? component.dataBuffer.GetCostSourceText() : component.dataBuffer.CostSource;
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<string> value) {
        // Stores free text in CostSource. The getter shows it only while no MatCostSource is
        // linked.
        component.dataBuffer.CostSource = value.Value;
      }
      #endregion
    }

		#endregion
		#region MatCostSourceProperty (internal)

    public sealed class MatCostSourceProperty : BOReferencePropertyDescriptor<MaterialAssignment, IMaterialCostSource> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static MatCostSourceProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      MatCostSourceProperty() : base(PropertyIds.MatCostSource) {
      }

      private static readonly MatCostSourceProperty sharedDescriptor = new MatCostSourceProperty();

      /// <inheritdoc />
      protected override BOPropertyValue<IMaterialCostSource> CoreGetValue(MaterialAssignment component) {
        // Returns the linked cost source, possibly null, converted to a property value.
        return component.dataBuffer.MatCostSource.ToPropertyValue();
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<IMaterialCostSource> value) {
        // Changing the link switches CostSourceProperty and CostRuleProperty between computed and
        // stored behaviour, because both test MatCostSource.
        component.dataBuffer.MatCostSource = value.Value;
      }
      #endregion
    }

		#endregion
		#region CostRuleProperty (internal)

	  /// <exclude />
    public sealed class CostRuleProperty : BODescriptionPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      public static CostRuleProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      CostRuleProperty() : base(PropertyIds.CostRule) {
      }

      private static readonly CostRuleProperty sharedDescriptor = new CostRuleProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

      /// <inheritdoc />
      protected override bool CoreIsCalculable(MaterialAssignment component) {
        // The rule text is calculable only while a MaterialCostRule object is linked.
        return component.dataBuffer.MatCostRule != null;
      }

      /// <inheritdoc />
      protected override bool CoreIsReadOnly(MaterialAssignment component) {
        // The rule text becomes read-only as soon as a MatCostSource is linked, even when no
        // MatCostRule is set.
        return component.dataBuffer.MatCostSource != null;
      }

      /// <inheritdoc />
      protected override BOPropertyValue<string> CoreGetValue(MaterialAssignment component) {
        var rule = component.dataBuffer.MatCostRule;
        // With no linked rule, the stored CostRule text is shown. A rule whose NameType is none
        // shows an empty string. Otherwise the text is the name with its parent's name in
        // parentheses, for example rule "Std" under parent "Base" gives "Std (Base)".
        return rule == null ? (BOPropertyValue<string>)component.dataBuffer.CostRule 
          : (BOPropertyValue<string>)(rule.NameType.IsNone() ? string.Empty : rule.Name + " (" + rule.Parent.Name + ")");
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<string> value) {
        // Writes the stored free text, which the getter uses only while MatCostRule is null.
        component.dataBuffer.CostRule = value.Value;
      }
      #endregion
    }

		#endregion
		#region MatCostRuleProperty (internal)

	  /// <exclude />
    public sealed class MatCostRuleProperty : BOReferencePropertyDescriptor<MaterialAssignment, MaterialCostRule> {
      /// <inheritdoc />
      public static MatCostRuleProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      MatCostRuleProperty() : base(PropertyIds.MatCostRule) {
      }

      private static readonly MatCostRuleProperty sharedDescriptor = new MatCostRuleProperty();

      /// <inheritdoc />
      protected override BOPropertyValue<MaterialCostRule> CoreGetValue(MaterialAssignment component) {
        // Returns the linked rule, possibly null. CostRuleProperty derives its display text from
        // this value.
        return component.dataBuffer.MatCostRule;
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<MaterialCostRule> value) {
        // Setting or clearing the link changes whether CostRuleProperty is calculable and what
        // text it shows.
        component.dataBuffer.MatCostRule = value.Value;
      }
      #endregion
    }

		#endregion
		#region UnitQtyProperty (internal)

    public sealed class UnitQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static UnitQtyProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      UnitQtyProperty() : base(PropertyIds.UnitQty) {
      }

      private static readonly UnitQtyProperty sharedDescriptor = new UnitQtyProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

      /// <inheritdoc />
      protected override bool CoreIsReadOnly(MaterialAssignment component) {
        // Unit quantity is read-only on a root assignment and editable everywhere else.
        return component.IsRoot();
      }

      /// <inheritdoc />
      protected override ValueRange<double> CoreGetRange(IComponentContext context) {
        // The lower bound is 0 inclusive and there is no upper bound, so negative quantities fall
        // outside the range.
        return Range(0, null, RangeBounds.Inclusive);
      }

      /// <inheritdoc />
      protected override int? CoreGetPrecision(IComponentContext context) => (int)context.Workspace.SystemSettings.MaterialQtyPrecision;

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        return component.dataBuffer.UnitQty.ToPropertyValue();
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<double> value) {
        component.dataBuffer.UnitQty = value.Value;
        // OnQuantityDataChanged runs after the buffer is updated so that dependent handling sees
        // the new quantity.
        component.OnQuantityDataChanged();
      }
      #endregion
    }

		#endregion
		#region ShipQtyProperty (internal)

    public sealed class ShipQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static ShipQtyProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      ShipQtyProperty() : base(PropertyIds.DeliveryShipQty) {
      }

      private static readonly ShipQtyProperty sharedDescriptor = new ShipQtyProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

      /// <inheritdoc />
      protected override bool CoreIsCalculable(MaterialAssignment component) {
        // Ship quantity is calculable for every non-root assignment; a root assignment's value is
        // entered.
        return !component.IsRoot();
      }

      /// <inheritdoc />
      protected override int? CoreGetPrecision(IComponentContext context) => (int)context.Workspace.SystemSettings.MaterialQtyPrecision;

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        // The getter shows TotalShipQty, while the setter writes ShipQty, so the displayed value
        // is the buffer's total rather than the raw entered field.
        return component.dataBuffer.TotalShipQty.ToPropertyValue();
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<double> value) {
        component.dataBuffer.ShipQty = value.Value;
        // Switches the assignment to direct mode before OnQuantityDataChanged, so the change
        // handling runs with the new mode already set.
        component.SetDirectMode();
        component.OnQuantityDataChanged();
      }
      #endregion
    }

		#endregion
		#region UpgradeQtyProperty (internal)

    public sealed class UpgradeQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static UpgradeQtyProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      UpgradeQtyProperty() : base(PropertyIds.UpgradeQty) {
      }

      private static readonly UpgradeQtyProperty sharedDescriptor = new UpgradeQtyProperty();

      /// <inheritdoc />
      protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) {
        // Always calculable. The value is read from the buffer, and this descriptor defines no
        // setter.
        return true;
      }

      /// <inheritdoc />
      protected override int? CoreGetPrecision(IComponentContext context) => (int)context.Workspace.SystemSettings.MaterialQtyPrecision;

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        return component.dataBuffer.UpgradeQty.ToPropertyValue();
      }
      #endregion
    }

		#endregion
		#region InventoryQtyProperty (internal)

    public sealed class InventoryQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static InventoryQtyProperty GetDescriptor() {
        return sharedDescriptor;
      }
      #region private

      InventoryQtyProperty() : base(PropertyIds.InventoryQty) {
      }

      private static readonly InventoryQtyProperty sharedDescriptor = new InventoryQtyProperty();

      /// <inheritdoc />
      protected override int? CoreGetPrecision(IComponentContext context) => (int)context.Workspace.SystemSettings.MaterialQtyPrecision;

      /// <inheritdoc />
      protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, null, RangeBounds.Inclusive);

      /// <inheritdoc />
      protected override BOPropertyValue<double> CoreGetValue(MaterialAssignment component) {
        return component.dataBuffer.InventoryQty.ToPropertyValue();
      }

      /// <inheritdoc />
      protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<double> value) {
        component.dataBuffer.InventoryQty = value.Value;
        // Runs the same change handling as the unit quantity setter once the new inventory
        // quantity is stored.
        component.OnQuantityDataChanged();
      }
      #endregion
    }

	#endregion
	#region AdjUpgradeQtyProperty (internal)

    public sealed partial class AdjUpgradeQtyProperty : BODecimalPropertyDescriptor<MaterialAssignment> {
      /// <inheritdoc />
      [System.Diagnostics.DebuggerStepThrough]
      public static AdjUpgradeQtyProperty GetDescriptor() {
        // Returns the class's single shared instance, held in a field of this partial class.
        return sharedDescriptor;
      }
      #region private

      /// <summary>
      /// The private constructor ties this descriptor to PropertyIds.AdjustedUpgradeQty, and the
      /// precision override below uses the MaterialQtyPrecision setting.
      /// </summary>
      AdjUpgradeQtyProperty() : base(PropertyIds.AdjustedUpgradeQty) {
      }

      /// <inheritdoc />
      protected override int? CoreGetPrecision(IComponentContext context) => (int)context.Workspace.SystemSettings.MaterialQtyPrecision;
      #endregion
    }

    #endregion
  }
}
