/*
 * Base for descriptors of a BurdenCostElement property on Algorithm; the internal constructor
 * keeps subclasses inside this assembly.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class BOTotalBurdenCostElementPropertyDescriptor :
        BOPropertyDescriptor<Algorithm, BurdenCostElement> {

        internal BOTotalBurdenCostElementPropertyDescriptor(BOPropertyId id)
            : base(id) {
        }
    }
}
