/*
 * Describes a resource group factor. It keeps the base's required flag and precision but replaces
 * the positive-only range with an unbounded one. Being sealed, subclasses cannot change that
 * range.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOResourceGroupFactorPropertyDescriptor<TObject> : BOFactorPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BOResourceGroupFactorPropertyDescriptor(BOPropertyId id = null)
			: base(id) { }

		protected sealed override ValueRange<double> CoreGetRange(IComponentContext context)
		{
			return Range(null, null, RangeBounds.Inclusive);
		}
	}
}
