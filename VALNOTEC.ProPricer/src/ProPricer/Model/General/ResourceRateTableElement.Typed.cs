/*
 * Adds typed property descriptors and validation rules for the BTL position, rate type, currency
 * and effective date of a resource rate table element, each reading and writing the element's data
 * buffer. Descriptor maps each of these property ids to its shared descriptor and hands any other
 * id to the base lookup. Rules adds a rate-type-required rule to the base rules. Before a value is
 * stored, the EnsureValidValue overrides run the base check and then extra checks, some of which
 * ask the server through a command. A small helper also maps a material entity type to Assembly or
 * Part.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// TObject must be a reference type implementing IResourceRateTableElement; the static fields
    /// below are created once for each TObject.
    /// </summary>
    public abstract class ResourceRateTableElement<TObject> : ResourceRateTableElement
        where TObject : class, IResourceRateTableElement
    {
        internal ResourceRateTableElement()
        {
        }

        /// <summary>
        /// Returns the array that Rules built once for this TObject, so every call returns the same
        /// array instance.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules() => Rules.GetRules();

        internal new abstract class Descriptor : ResourceRateTableElement.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // Only these four ids are handled here; any other id goes to the base descriptor
                // lookup.
                if (propertyId == PropertyIds.BTLPosition)
                    return Properties.BTLPositionProperty.GetDescriptor();
                if (propertyId == PropertyIds.RateType)
                    return Properties.RateTypeProperty.GetDescriptor();
                if (propertyId == PropertyIds.Currency)
                    return Properties.CurrencyProperty.GetDescriptor();
                if (propertyId == PropertyIds.EffectiveDate)
                    return Properties.EffectiveDateProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new abstract class Rules : ResourceRateTableElement.Rules
        {
            internal Rules()
            {
            }

            internal static BOValidationRule[] GetRules() => rules;

            /// <summary>
            /// The base rules come first, followed by one RateTypeRequiredRule bound to this
            /// TObject's rate type descriptor.
            /// </summary>
            private static readonly BOValidationRule[] rules = ArrayHelper.Combine
                (
                    ResourceRateTableElement.Rules.GetRules(),
                    new BOValidationRule[] { new RateTypeRequiredRule(Properties.RateTypeProperty.GetDescriptor()) }
                );
        }

        public new abstract class Properties : ResourceRateTableElement.Properties
        {
            internal Properties()
            {
            }

            /// <summary>
            /// Holds the position as a short; the value is required and gets its range from the
            /// burden rate table's algorithm.
            /// </summary>
            public sealed class BTLPositionProperty : BOIntegerPropertyDescriptor<TObject, short>
            {
                public static BTLPositionProperty GetDescriptor() => sharedDescriptor;

                private static readonly BTLPositionProperty sharedDescriptor = new BTLPositionProperty();

                private BTLPositionProperty() : base(PropertyIds.BTLPosition)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => isReadOnly;

                /// <summary>
                /// Evaluated once for each TObject: the position is read-only unless TObject
                /// implements IEditableBTLPositionProvider.
                /// </summary>
                private static readonly bool isReadOnly = !typeof(IEditableBTLPositionProvider).IsAssignableFrom(typeof(TObject));

                /// <summary>
                /// Without a component the range is a fixed -1..32766, both ends inclusive.
                /// </summary>
                protected override ValueRange<short> CoreGetRange(IComponentContext context)
                    => Range((short)-1, (short)32766, RangeBounds.Inclusive);

                /// <summary>
                /// With a component, the upper bound follows the number of burden cost elements;
                /// for 5 elements the range is -1..4.
                /// </summary>
                protected override ValueRange<short> CoreGetRange(TObject component)
                    => Range((short)-1, (short)(component.Parent.BurdenRateTable.Algorithm.BurdenCostElements.Count - 1), RangeBounds.Inclusive);

                protected override void EnsureValidValue(TObject component, BOPropertyValue<short> value)
                {
                    base.EnsureValidValue(component, value);

                    // A position equal to the total price element's position is rejected even when
                    // it lies inside the range.
                    if (value.Value == component.Parent.BurdenRateTable.Algorithm.TotalPriceElement.Position)
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.BTLPositionBeingSetToTotalPrice);

                    if (component.IsPersistent())
                    {
                        var buffer = GetDataBuffer(component);
                        var origBuffer = GetOriginalDataBuffer(component);
                        // The server is asked only for a persistent element whose resource is the
                        // same object as in the original buffer, and only when the new position is
                        // above both the current and the original position. For example, with
                        // current 2 and original 2, a value of 4 triggers the command, but a value
                        // of 1 does not.
                        if (ReferenceEquals(buffer.Resource, origBuffer.Resource) && value.Value > buffer.BTLPosition && value.Value > origBuffer.BTLPosition)
                        {
                            var changeCommand = new CanChangeBTLPosition(component.Parent.Id, buffer.Resource.Id, value.Value);
                            // The command result is cast to bool; false means the change is
                            // refused with BurdenCostActualsAboveBTLPosition.
                            bool canChange = (bool)component.Component.DataManager.ExecuteServerCommand(changeCommand);
                            if (!canChange)
                                throw new BOPropertyException(component, this, BOPropertyExceptionMessage.BurdenCostActualsAboveBTLPosition);
                        }
                    }
                }

                protected override BOPropertyValue<short> CoreGetValue(TObject component) => GetDataBuffer(component).BTLPosition;

                protected override void CoreSetValue(TObject component, BOPropertyValue<short> value) => GetDataBuffer(component).BTLPosition = value.Value;
            }

            public class RateTypeProperty : BOEnumPropertyDescriptor<TObject, RateType>
            {
                public static RateTypeProperty GetDescriptor() => sharedDescriptor;

                /// <summary>
                /// Obtained through BusinessObject.Properties.GetProperty rather than constructed
                /// directly; the class is not sealed and offers virtual hooks for currency checks.
                /// </summary>
                private static readonly RateTypeProperty sharedDescriptor = BusinessObject.Properties.GetProperty<TObject, RateTypeProperty>();

                internal RateTypeProperty() : base(PropertyIds.RateType)
                {
                }

                protected sealed override BOPropertyValue<RateType> CoreGetValue(TObject component)
                    => GetDataBuffer(component).RateType;

                protected override void EnsureValidValue(TObject component, BOPropertyValue<RateType> value)
                {
                    base.EnsureValidValue(component, value);

                    var buffer = GetDataBuffer(component);
                    // Reads the rate type currently stored in the buffer, which is the value being
                    // replaced.
                    var originalRateType = buffer.RateType;
                    // A switch into a cost rate checks the target currency, using the stored
                    // currency or, if that is null, the default from GetDefaultRateCurrency. A
                    // switch out of a cost rate runs the rate-type-cost check instead.
                    if (!originalRateType.IsCostRate() && value.Value.IsCostRate())
                        EnsureCanSwitchToCurrency(component, buffer.Currency ?? GetDefaultRateCurrency(component));
                    else if (originalRateType.IsCostRate() && !value.Value.IsCostRate())
                        ResourceRateTableElement.EnsureCanSwitchToRateTypeCost(component);
                    // This check is separate from the cost checks above and runs whenever the
                    // stored type is Hours.
                    if (originalRateType == RateType.Hours)
                        ResourceRateTableElement.EnsureCanSwitchFromHours(component);
                }

                protected virtual Currency GetDefaultRateCurrency(TObject component) => component.GetLibrary().Currency;

                protected virtual void EnsureCanSwitchToCurrency(TObject component, Currency value)
                {
                    ResourceRateTableElement.EnsureCanSwitchToCurrency(component, value);
                }

                protected sealed override void CoreSetValue(TObject component, BOPropertyValue<RateType> value)
                {
                    var buffer = GetDataBuffer(component);
                    // Leaving Hours clears the buffer's Calendar before the new rate type is
                    // stored.
                    if (buffer.RateType == RateType.Hours && value.Value != RateType.Hours)
                        buffer.Calendar = null;
                    buffer.RateType = value.Value;
                }
            }

            public class CurrencyProperty : BOLibraryCurrencyPropertyDescriptor<TObject>
            {
                public static new CurrencyProperty GetDescriptor() => sharedDescriptor;

                private static readonly CurrencyProperty sharedDescriptor = BusinessObject.Properties.GetProperty<TObject, CurrencyProperty>();

                internal CurrencyProperty() : base(null)
                {
                }

                /// <summary>
                /// Without a component, the undefined flag is a dynamic false; with a component it
                /// depends on the parent's MultiCurrency setting.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic<bool>(false);

                protected override bool CoreIsUndefined(TObject component) => !component.Parent.MultiCurrency;

                protected override Currency GetValueCore(TObject component) => GetDataBuffer(component).Currency;

                /// <summary>
                /// For cost rates the actual currency comes from the base resolution; otherwise it
                /// is the stored value, which may be null.
                /// </summary>
                protected override Currency GetActualValueCore(TObject component)
                    => ((IRateTypeProvider)component).RateType.IsCostRate() ? base.GetActualValueCore(component) : GetValueCore(component);

                protected sealed override void EnsureValidValue(TObject component, BOPropertyValue<Currency> value)
                {
                    base.EnsureValidValue(component, value);

                    // Currency checks apply only to cost rates on elements that are not new.
                    if (!((IRateTypeProvider)component).RateType.IsCostRate())
                        return;
                    if (component.IsNew())
                        return;

                    var buffer = GetDataBuffer(component);
                    var rateCurrency = component.GetLibrary().Currency;
                    // A null currency on either side stands for the library currency. So replacing
                    // null with the library currency itself counts as no change and skips the
                    // switch check.
                    var valueCurrency = value.Value ?? rateCurrency;
                    var originalCurrency = buffer.Currency ?? rateCurrency;
                    if (ReferenceEquals(valueCurrency, originalCurrency))
                        return;

                    ResourceRateTableElement.EnsureCanSwitchToCurrency(component, valueCurrency);
                }

                protected override void CoreSetValue(TObject component, BOPropertyValue<Currency> value)
                    => GetDataBuffer(component).Currency = value.Value;
            }

            public class EffectiveDateProperty : BOEffectiveDatePropertyDescriptor<TObject>
            {
                public static new EffectiveDateProperty GetDescriptor() => sharedDescriptor;

                private static readonly EffectiveDateProperty sharedDescriptor = BusinessObject.Properties.GetProperty<TObject, EffectiveDateProperty>();

                internal EffectiveDateProperty() : base(null)
                {
                }

                /// <summary>
                /// The buffer holds a nullable effective date, which is converted to and from a
                /// property value.
                /// </summary>
                protected override BOPropertyValue<TimeFrame> CoreGetValue(TObject component)
                    => GetDataBuffer(component).EffectiveDate.ToPropertyValue();

                protected override void CoreSetValue(TObject component, BOPropertyValue<TimeFrame> value)
                    => GetDataBuffer(component).EffectiveDate = value.ToNullable();
            }
        }
    }

    /// <summary>
    /// EntityType is computed once for each TEntity: it is Assembly only when TEntity is exactly
    /// Assembly, and any other type, derived types included, gives Part.
    /// </summary>
    internal static class MaterialEntityDescriptor<TEntity> where TEntity : BusinessEntity, IMaterial
    {
        public static readonly MaterialType EntityType = typeof(TEntity) == typeof(Assembly)
            ? MaterialType.Assembly
            : MaterialType.Part;
    }
}
