/*
 * Decimal descriptor that limits values to the range 0 to 1 and reports a precision of 5, whatever
 * the context.
 */
using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class BOAssetLBEPropertyDescriptor<TObject> :
        BODecimalPropertyDescriptor<TObject>
        where TObject : IBusinessObject {

        internal BOAssetLBEPropertyDescriptor(BOPropertyId id) : base(id) {
        }

        protected override ValueRange<double> CoreGetRange(IComponentContext context) {
            // With inclusive bounds, 0 and 1 themselves are valid, so 0, 0.5 and 1 pass and 1.01
            // falls outside.
            return BORangeBoundValueTypePropertyDescriptor<TObject, double>.Range(0, (double)1, RangeBounds.Inclusive);
        }

        protected override int? CoreGetPrecision(IComponentContext context) {
            return 5;
        }
    }
}
