/*
 * Describes a required decimal factor that must lie between 0 and 1, both included; for example 0,
 * 0.5 and 1 pass. Subclasses can't widen the range because it is sealed.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BODecimalFactorPropertyDescriptor<TObject> : BODecimalPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BODecimalFactorPropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

		protected sealed override ValueRange<double> CoreGetRange(IComponentContext context)
		{
			return Range(0, 1, RangeBounds.Inclusive);
		}
	}
}
