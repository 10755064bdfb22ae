/*
 * Date descriptor for asset table elements. With only a context, the time unit is fixed at years;
 * for a concrete element it follows the parent's Timescale. Both overrides are sealed.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class BOAssetDatePropertyDescriptor<TObject> :
      BOSystemDatePropertyDescriptor<TObject>
      where TObject : IAssetTableElement {

        internal BOAssetDatePropertyDescriptor(BOPropertyId id) : base(id) {
        }

        protected sealed override TimeUnit CoreGetUnit(IComponentContext context) {
            return TimeUnit.Year;
        }

        protected sealed override TimeUnit CoreGetUnit(TObject component) {
          return component.Parent.Timescale;
        }
    }
}
