/*
 * Describes a unit-cost decimal. A missing id becomes PropertyIds.UnitCost. The sealed range has
 * no bounds, so negative and zero costs pass the range check.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOUnitCostPropertyDescriptor<TObject>
		: BODecimalPropertyDescriptor<TObject> where TObject : IBOComponent
	{
		internal BOUnitCostPropertyDescriptor(BOPropertyId id = null)
			: base(id ?? PropertyIds.UnitCost) { }

		protected sealed override ValueRange<double> CoreGetRange(IComponentContext context) => Range(null, null, RangeBounds.Inclusive);
	}
}
