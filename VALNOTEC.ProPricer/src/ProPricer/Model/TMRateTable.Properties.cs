/*
 * Supplies the single descriptor through which TMRateTable's LaborFee getter and setter read and
 * write the nullable fee in the table's data buffer.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TMRateTable
    {
        /// <summary>
        /// Hides the inherited Properties type, so TMRateTable's own descriptors are found here.
        /// </summary>
        public new sealed class Properties
            : DerivedResourceRateTable<TMRateTableCollection, TMRateTable, TMRateTableData, TMRateTableDataBuffer,
                BOEditContext<TMRateTableDataBuffer>, TMRateTableElementCollection>.BMObject.Properties
        {
            /// <summary>
            /// Never instantiated; the class only groups descriptor types.
            /// </summary>
            private Properties()
            {
            }

            /// <summary>
            /// One shared descriptor. The fee is held as a nullable double in the buffer.
            /// </summary>
            public sealed class LaborFeeProperty : BOFeePropertyDescriptor<TMRateTable>
            {
                /// <summary>
                /// Every call returns the same instance, so all tables share one descriptor.
                /// </summary>
                public static LaborFeeProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// The base is bound to PropertyIds.LaborFee, which names the property this
                /// descriptor handles.
                /// </summary>
                private LaborFeeProperty() : base(PropertyIds.LaborFee)
                {
                }

                protected override BOPropertyValue<double> CoreGetValue
                    (TMRateTable component)
                {
                    // A null fee becomes an empty property value.
                    return BOPropertyValue.ToPropertyValue(component.dataBuffer.LaborFee);
                }

                protected override void CoreSetValue
                    (TMRateTable component, BOPropertyValue<double> value)
                {
                    // Clearing the value stores null, not zero.
                    component.dataBuffer.LaborFee = value.ToNullable();
                }
                /// <summary>
                /// Created once, when the class is first used, before GetDescriptor can return it.
                /// </summary>
                private static readonly LaborFeeProperty sharedDescriptor = new LaborFeeProperty();
            }
        }
    }
}
