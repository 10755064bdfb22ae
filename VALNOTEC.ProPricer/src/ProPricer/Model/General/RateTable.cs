/*
 * Supplies the shared business-object plumbing for rate tables: property descriptors for name,
 * description and timescale, a lookup of those descriptors by id, and validation rules. Each
 * property descriptor is a single shared instance that reads and writes its value through the
 * component's RateTableDataBuffer, reached by GetDataBuffer. Whether the timescale is editable and
 * which units it accepts are decided by the component through ICoreEditableTimescaleProvider.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.General
{
    public abstract class RateTable : BusinessEntity
    {
        internal RateTable()
        { }

        #region Private queries

        /// <summary>
        /// The cast throws InvalidCastException if the component's data buffer is of another type,
        /// so every component passed here must be backed by a RateTableDataBuffer.
        /// </summary>
        internal static RateTableDataBuffer GetDataBuffer(IRateTable target)
        { return (RateTableDataBuffer)((IBusinessObject)target).Component.DataBuffer; }

        #endregion

        #region Descriptors

        internal class Descriptor : BODescriptor
        {
            public Descriptor() { }
            /// <summary>
            /// Maps the four rate-table property ids to their shared descriptors and passes any
            /// other id to the base descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == (BOPropertyId)PropertyIds.Name)
                    return Properties.NameProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.Description)
                    return Properties.DescriptionProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.ParentFolder)
                    return ParentFolderProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.Timescale)
                    return Properties.TimescaleProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #region Properties

        public abstract class Properties : BusinessObject.Properties
        {
            internal Properties() { }

            public sealed class NameProperty : BONamePropertyDescriptor<IRateTable>
            {
                public static NameProperty GetDescriptor()
                { return sharedDescriptor; }
                private NameProperty() { }
                protected override BOPropertyValue<string> CoreGetValue(IRateTable component)
                { return GetDataBuffer(component).Name; }
                /// <summary>
                /// Only the Value of the incoming property value is stored in the buffer.
                /// </summary>
                protected override void CoreSetValue(IRateTable component, BOPropertyValue<string> value)
                { GetDataBuffer(component).Name = value.Value; }
                /// <summary>
                /// Single shared instance; the private constructor leaves GetDescriptor as the only
                /// way to obtain a NameProperty.
                /// </summary>
                private static readonly NameProperty sharedDescriptor = new NameProperty();
            }

            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<IRateTable>
            {
                public static DescriptionProperty GetDescriptor()
                { return sharedDescriptor; }
                private DescriptionProperty() { }
                protected override BOPropertyValue<string> CoreGetValue(IRateTable component)
                { return GetDataBuffer(component).Description; }
                protected override void CoreSetValue(IRateTable component, BOPropertyValue<string> value)
                { GetDataBuffer(component).Description = value.Value; }
                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
            }

            public sealed class TimescaleProperty : BOEnumPropertyDescriptor<IRateTable, TimeUnit>
            {
                public static TimescaleProperty GetDescriptor()
                { return sharedDescriptor; }
                private TimescaleProperty()
                  : base(PropertyIds.Timescale) { }
                protected override TimeUnit? CoreGetEmptySubstitute()
                { return null; }
                /// <summary>
                /// At the context level, with no component at hand, the attribute is built by
                /// Dynamic with true. The overload below computes read-only for a given rate table.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                { return BOPropertyAttribute.Dynamic<bool>(true); }
                /// <summary>
                /// A rate table that does not implement ICoreEditableTimescaleProvider is always
                /// read-only; otherwise the provider decides.
                /// </summary>
                protected override bool CoreIsReadOnly(IRateTable component)
                {
                    ICoreEditableTimescaleProvider provider = component as ICoreEditableTimescaleProvider;
                    if (provider == null)
                        return true;
                    return provider.IsReadOnlyTimescale();
                }
                /// <summary>
                /// Runs the base checks first, then lets the provider act on the value through
                /// EnsureValidTimescale. Finally it rejects any unit the provider does not accept
                /// with a NotInList invalid-value error. The direct cast throws
                /// InvalidCastException for a component without the provider interface.
                /// </summary>
                protected override void EnsureValidValue(IRateTable component, BOPropertyValue<TimeUnit> propertyValue)
                {
                    base.EnsureValidValue(component, propertyValue);
                    TimeUnit value = propertyValue.Value;
                    ICoreEditableTimescaleProvider provider = (ICoreEditableTimescaleProvider)component;
                    provider.EnsureValidTimescale(value);
                    if (!provider.IsValidTimescale(value))
                        throw BOPropertyExceptions.InvalidValue(component, this, value, BOPropertyExceptionMessage.InvalidValue_NotInList, false);
                }
                protected override BOPropertyValue<TimeUnit> CoreGetValue(IRateTable component)
                { return GetDataBuffer(component).Timescale; }
                protected override void CoreSetValue(IRateTable component, BOPropertyValue<TimeUnit> value)
                { GetDataBuffer(component).Timescale = value.Value; }
                private static readonly TimescaleProperty sharedDescriptor = new TimescaleProperty();
            }
        } // class Properties

        #endregion

        #region Rules

        public abstract class Rules
        {
            internal Rules() { }
            /// <summary>
            /// Returns the same static array on every call; it holds three rules in order: name
            /// required, timescale required, and the unique-name rule on the name property.
            /// </summary>
            internal static BOValidationRule[] GetRules() { return rules; }
            private static readonly BOValidationRule[] rules = new BOValidationRule[]
                {
                    new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
                    new BORequiredPropertyRule(Properties.TimescaleProperty.GetDescriptor()),
                    new BOUniqueNameRule(Properties.NameProperty.GetDescriptor())
                };
        } // class Rules

        #endregion

        #endregion
    }
}
