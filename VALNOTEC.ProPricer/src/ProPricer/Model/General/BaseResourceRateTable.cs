/*
 * Holds the property descriptors and validation rules for rate tables that carry their own burden
 * rate table and multi-currency flag. The nested Descriptor maps a property id to one of two
 * shared singleton descriptors, and each of those reads and writes the component's current data
 * buffer. When the burden rate table of an already saved component changes, the new table is
 * compared with the one in the edit context's original buffer. The change must keep an algorithm
 * it can safely switch to and must cover the same burden pools. It then passes the proposal usage
 * check and, if the timescale differs, a server query for proposal burden rates. Turning
 * multi-currency off is refused while any element of this table, or of a composite table based on
 * it, cannot drop it.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public abstract class BaseResourceRateTable : ResourceRateTable
    {
        internal BaseResourceRateTable()
        {
        }

        /// <summary>
        /// Casts the component's live buffer. A buffer of any other type makes the cast throw.
        /// </summary>
        internal static BaseResourceRateTableDataBuffer GetDataBuffer(IBaseResourceRateTable target) => 
            ((BaseResourceRateTableDataBuffer) target.Component.DataBuffer);

        /// <summary>
        /// Yields null when the component has no edit context. Otherwise it yields the edit
        /// context's original buffer, which the equivalence check treats as the baseline value.
        /// </summary>
        internal static BaseResourceRateTableDataBuffer GetOriginalDataBuffer(IBaseResourceRateTable target)
        {
            BOEditContext editContext = target.Component.EditContext;
            return ((editContext == null) ? null : ((BaseResourceRateTableDataBuffer) editContext.OriginalDataBuffer));
        }

        internal class Descriptor : RateTable.Descriptor
        {
            /// <summary>
            /// Only the BurdenRateTable and MultiCurrency ids are answered here. Every other id
            /// falls through to the RateTable descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.BurdenRateTable)
                {
                    return BaseResourceRateTable.Properties.BurdenRateTableProperty.GetDescriptor();
                }
                return ((propertyId == PropertyIds.MultiCurrency) ? BaseResourceRateTable.Properties.MultiCurrencyProperty.GetDescriptor() : base.GetPropertyDescriptor(propertyId));
            }
        }

        public abstract class Properties : RateTable.Properties
        {
            internal Properties()
            {
            }

            public sealed class BurdenRateTableProperty : BOReferencePropertyDescriptor<IBaseResourceRateTable, BurdenRateTable>
            {
                /// <summary>
                /// This single instance is what GetDescriptor returns. The private constructor
                /// means no other instance can be made.
                /// </summary>
                private static readonly BaseResourceRateTable.Properties.BurdenRateTableProperty sharedDescriptor = new BaseResourceRateTable.Properties.BurdenRateTableProperty();

                private BurdenRateTableProperty() : base(PropertyIds.BurdenRateTable)
                {
                }

                /// <summary>
                /// Required in every context. The Rules class below also registers a
                /// required-property rule for this same descriptor.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => 
                    true;

                /// <summary>
                /// The base checks run first. Everything after them applies only to components that
                /// are not new, so a new component accepts any value the base checks allow.
                /// </summary>
                protected override void EnsureValidValue(IBaseResourceRateTable component, BOPropertyValue<BurdenRateTable> value)
                {
                    base.EnsureValidValue(component, value);
                    if (!((ICoreEditableObject) component).IsNew())
                    {
                        // The local equivalence check runs first, then the proposal algorithm
                        // usage check, and the timescale server command runs last and only when it
                        // is needed.
                        this.EnsureEquivalentValue(component, value.Value);
                        ResourceRateTable.EnsureCorrectProposalAlgoUsage(component, value.Value);
                        // Compares the current value's timescale with the proposed one. Equal
                        // timescales skip the server round trip, while different ones ask the
                        // server whether proposal burden rates exist for this component id.
                        if (component.BurdenRateTable.Timescale != value.Value.Timescale)
                        {
                            VALNOTEC.ProPricer.Data.Core.ServerCommand.HasProposalBurdenRates command = new VALNOTEC.ProPricer.Data.Core.ServerCommand.HasProposalBurdenRates(component.Id);
                            if (component.Component.DataManager.ExecuteServerCommand<VALNOTEC.ProPricer.Data.Core.BooleanValue>(command).Value)
                            {
                                throw new BOPropertyException(component, this, BOPropertyExceptionMessage.BurdenRateTableDifferentTimescale);
                            }
                        }
                    }
                }

                /// <summary>
                /// The baseline is the burden table from the original buffer, not the current one.
                /// Every burden pool in the baseline must be found in the new table, while extra
                /// pools in the new table are allowed.
                /// </summary>
                private void EnsureEquivalentValue(IBaseResourceRateTable component, BurdenRateTable value)
                {
                    BurdenRateTable burdenRateTable = BaseResourceRateTable.GetOriginalDataBuffer(component).BurdenRateTable;
                    if (!burdenRateTable.Algorithm.CanSafeSwitchTo(value.Algorithm, component))
                    {
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.BurdenRateTableNotEquivalent_AlgorithmNotEquivalent);
                    }
                    // Opens the new table so its Elements can be searched. The finally block
                    // closes it again even when a missing pool throws.
                    value.Open();
                    try
                    {
                        foreach (BurdenRateTableElement element in burdenRateTable.Elements.items)
                        {
                            if (value.Elements.Find(element.BurdenPool) == null)
                            {
                                object[] textArgs = new object[] { element.BurdenPool.Name };
                                // Only the first missing pool is reported, because the throw ends
                                // the loop.
                                throw new BOPropertyException(component, this, ExceptionMessage.Format(BOPropertyExceptionMessage.BurdenRateTableNotEquivalent_MissingBurdenPool, textArgs));
                            }
                        }
                    }
                    finally
                    {
                        value.Close();
                    }
                }

                protected override BOPropertyValue<BurdenRateTable> CoreGetValue(IBaseResourceRateTable component) => 
                    BaseResourceRateTable.GetDataBuffer(component).BurdenRateTable;

                protected override void CoreSetValue(IBaseResourceRateTable component, BOPropertyValue<BurdenRateTable> value)
                {
                    BaseResourceRateTable.GetDataBuffer(component).BurdenRateTable = value.Value;
                }

                public static BaseResourceRateTable.Properties.BurdenRateTableProperty GetDescriptor() => 
                    sharedDescriptor;
            }

            public sealed class MultiCurrencyProperty : BOBooleanPropertyDescriptor<IBaseResourceRateTable>
            {
                private static readonly BaseResourceRateTable.Properties.MultiCurrencyProperty sharedDescriptor = new BaseResourceRateTable.Properties.MultiCurrencyProperty();

                private MultiCurrencyProperty() : base(PropertyIds.MultiCurrency)
                {
                }

                protected override BOPropertyValue<bool> CoreGetValue(IBaseResourceRateTable component) => 
                    BaseResourceRateTable.GetDataBuffer(component).MultiCurrency;

                protected override void CoreSetValue(IBaseResourceRateTable component, BOPropertyValue<bool> value)
                {
                    BaseResourceRateTable.GetDataBuffer(component).MultiCurrency = value.Value;
                }

                /// <summary>
                /// Only a false value, which disables multi-currency, is examined further. Enabling
                /// it passes after the base checks.
                /// </summary>
                protected override void EnsureValidValue(IBaseResourceRateTable component, BOPropertyValue<bool> value)
                {
                    base.EnsureValidValue(component, value);
                    if (!value.Value)
                    {
                        // First asks this table's own elements. A single element that reports it
                        // cannot disable multi-currency blocks the change.
                        if (component.Elements.ItemsCore<IResourceRateTableElement>().AsType<ICoreBaseResourceRateTableElement>().Any<ICoreBaseResourceRateTableElement>(item => !item.CanDisableMultiCurrency()))
                        {
                            throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.CannotDisableMultiCurrency_RateTable);
                        }
                        // Then walks every composite rate table in the parent library. Only tables
                        // based on this component are opened and checked, and each is closed in
                        // finally even when the check throws.
                        foreach (CompositeRateTable table in ((ICoreComponent) component).ParentLibrary.ResourceRateTables.CompositeRateTables.items)
                        {
                            if (table.IsBasedOn(component))
                            {
                                table.Open();
                                try
                                {
                                    if (table.Elements.items.AsType<ICoreBaseResourceRateTableElement>().Any<ICoreBaseResourceRateTableElement>(item => !item.CanDisableMultiCurrency()))
                                    {
                                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.CannotDisableMultiCurrency_DerivedRateTable);
                                    }
                                }
                                finally
                                {
                                    table.Close();
                                }
                            }
                        }
                    }
                }

                public static BaseResourceRateTable.Properties.MultiCurrencyProperty GetDescriptor() => 
                    sharedDescriptor;
            }
        }

        public abstract class Rules : RateTable.Rules
        {
            /// <summary>
            /// Built once: the inherited RateTable rules followed by a required rule for the burden
            /// rate table.
            /// </summary>
            private static readonly BOValidationRule[] rules = VALNOTEC.Core.ArrayHelper.Combine<BOValidationRule>(RateTable.Rules.GetRules(), new BOValidationRule[] { new BORequiredPropertyRule(BaseResourceRateTable.Properties.BurdenRateTableProperty.GetDescriptor()) });

            internal Rules()
            {
            }

            internal static BOValidationRule[] GetRules() => 
                rules;
        }
    }
}
