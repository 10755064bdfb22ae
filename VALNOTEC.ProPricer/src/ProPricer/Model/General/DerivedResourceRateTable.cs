/*
 * Supplies the descriptor and rules for rate tables that derive from another resource rate table
 * through a BaseRateTable reference. The Descriptor routes that one id to a shared singleton that
 * reads and writes the component's current data buffer. Any new base value is rejected if it would
 * make the derivation circular. For a saved component, every existing element must also accept the
 * new base, and the new base's burden table must be equivalent to the one the original base used.
 * The proposal algorithm usage check then runs last.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using System.Diagnostics;

    public abstract class DerivedResourceRateTable : ResourceRateTable
    {
        internal DerivedResourceRateTable()
        {
        }

        internal static DerivedResourceRateTableDataBuffer GetDataBuffer(IDerivedResourceRateTable target) => 
            ((DerivedResourceRateTableDataBuffer) target.Component.DataBuffer);

        /// <summary>
        /// Null when there is no edit context. IsEquivalentBurdenRateTable reads the original base
        /// from this buffer.
        /// </summary>
        internal static DerivedResourceRateTableDataBuffer GetOriginalDataBuffer(IDerivedResourceRateTable target)
        {
            BOEditContext editContext = target.Component.EditContext;
            return ((editContext == null) ? null : ((DerivedResourceRateTableDataBuffer) editContext.OriginalDataBuffer));
        }

        internal class Descriptor : RateTable.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) => 
                ((propertyId == PropertyIds.BaseRateTable) ? DerivedResourceRateTable.Properties.BaseRateTableProperty.GetDescriptor() : base.GetPropertyDescriptor(propertyId));
        }

        public abstract class Properties : RateTable.Properties
        {
            internal Properties()
            {
            }

            public sealed class BaseRateTableProperty : BOReferencePropertyDescriptor<IDerivedResourceRateTable, IResourceRateTable>
            {
                private static readonly DerivedResourceRateTable.Properties.BaseRateTableProperty sharedDescriptor = new DerivedResourceRateTable.Properties.BaseRateTableProperty();

                private BaseRateTableProperty() : base(PropertyIds.BaseRateTable)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => 
                    true;

                /// <summary>
                /// Supplies the rate-table wording for the self-reference message.
                /// </summary>
                protected override VALNOTEC.ProPricer.General.TextEntry CoreGetMessage_SelfReference() => 
                    BOPropertyExceptionMessage.SelfReference_RateTable;

                /// <summary>
                /// Wraps the buffer's base table as a property value.
                /// </summary>
                protected override BOPropertyValue<IResourceRateTable> CoreGetValue(IDerivedResourceRateTable component) => 
                    BOPropertyValue.ToPropertyValue<IResourceRateTable>(DerivedResourceRateTable.GetDataBuffer(component).BaseRateTable);

                protected override void CoreSetValue(IDerivedResourceRateTable component, BOPropertyValue<IResourceRateTable> value)
                {
                    DerivedResourceRateTable.GetDataBuffer(component).BaseRateTable = value.Value;
                }

                protected override void EnsureValidValue(IDerivedResourceRateTable component, BOPropertyValue<IResourceRateTable> value)
                {
                    base.EnsureValidValue(component, value);
                    // Rejects a proposed table that this component is a base of, since pointing at
                    // it would close a loop. This check applies to new components too.
                    if (component.IsBaseOf(value.Value))
                    {
                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.CircularReference_RateTable);
                    }
                    if (!((ICoreEditableObject) component).IsNew())
                    {
                        if (!IsEquivalentValue(component, value.Value))
                        {
                            throw new BOPropertyException(component, this, BOPropertyExceptionMessage.BaseRateTableNotEquivalent);
                        }
                        // Checks usage against the new base's burden table, because a derived
                        // table has no burden table of its own in this descriptor.
                        ResourceRateTable.EnsureCorrectProposalAlgoUsage(component, value.Value.BurdenRateTable);
                    }
                }

                /// <summary>
                /// The baseline is the burden table of the base as held in the original buffer. If
                /// the candidate is the same instance, it is equivalent without being opened.
                /// Otherwise it follows the same rule as the base-table descriptor: the algorithm
                /// switch must be safe and every baseline burden pool must exist in the candidate.
                /// </summary>
                private static bool IsEquivalentBurdenRateTable(IDerivedResourceRateTable component, BurdenRateTable table)
                {
                    BurdenRateTable burdenRateTable = DerivedResourceRateTable.GetOriginalDataBuffer(component).BaseRateTable.BurdenRateTable;
                    if (ReferenceEquals(table, burdenRateTable))
                    {
                        return true;
                    }
                    if (!burdenRateTable.Algorithm.CanSafeSwitchTo(table.Algorithm, component))
                    {
                        return false;
                    }
                    table.Open();
                    try
                    {
                        foreach (BurdenRateTableElement element in burdenRateTable.Elements.items)
                        {
                            if (table.Elements.Find(element.BurdenPool) == null)
                            {
                                // Returning here still runs the finally block, so the candidate is
                                // closed.
                                return false;
                            }
                        }
                    }
                    finally
                    {
                        table.Close();
                    }
                    return true;
                }

                /// <summary>
                /// With zero elements the element pass is skipped and only the burden tables are
                /// compared. Otherwise the proposed base is opened so each element can test it, and
                /// the first element that refuses returns false before any burden comparison.
                /// </summary>
                private static bool IsEquivalentValue(IDerivedResourceRateTable component, IResourceRateTable value)
                {
                    if (component.Elements.Count != 0)
                    {
                        value.Open();
                        try
                        {
                            foreach (IResourceRateTableElement element in component.Elements.ItemsCore<IResourceRateTableElement>())
                            {
                                if (!((ICoreDerivedResourceRateTableElement) element).CanChangeBaseTable(value))
                                {
                                    return false;
                                }
                            }
                        }
                        finally
                        {
                            value.Close();
                        }
                    }
                    return IsEquivalentBurdenRateTable(component, value.BurdenRateTable);
                }

                [DebuggerStepThrough]
                public static DerivedResourceRateTable.Properties.BaseRateTableProperty GetDescriptor() => 
                    sharedDescriptor;
            }
        }

        public abstract class Rules : RateTable.Rules
        {
            /// <summary>
            /// Built once: the inherited RateTable rules plus a required rule for the base rate
            /// table.
            /// </summary>
            private static readonly BOValidationRule[] rules = VALNOTEC.Core.ArrayHelper.Combine<BOValidationRule>(RateTable.Rules.GetRules(), new BOValidationRule[] { new BORequiredPropertyRule(DerivedResourceRateTable.Properties.BaseRateTableProperty.GetDescriptor()) });

            internal Rules()
            {
            }

            internal static BOValidationRule[] GetRules() => 
                rules;
        }
    }
}
