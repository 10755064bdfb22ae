/*
 * Routes property-descriptor lookups for TMRateTable: the LaborFee id returns the shared LaborFee
 * descriptor, and every other id falls through to the derived resource rate table's own descriptor
 * lookup.
 */
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TMRateTable
    {
        private sealed new class Descriptor : DerivedResourceRateTable.Descriptor
        {
            private Descriptor()
            {
            }

            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.LaborFee) return Properties.LaborFeeProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }
    }
}
