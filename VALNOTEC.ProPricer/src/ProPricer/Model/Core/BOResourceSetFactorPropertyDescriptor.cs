/*
 * Describes a resource set factor. It stays required with a precision of 6, but the range has no
 * bounds in place of the base's positive-only range, and subclasses cannot change that.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOResourceSetFactorPropertyDescriptor<TObject> : BOFactorPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BOResourceSetFactorPropertyDescriptor(BOPropertyId id = null)
			: base(id) { }

		protected sealed override ValueRange<double> CoreGetRange(IComponentContext context)
		{
			return Range(null, null, RangeBounds.Inclusive);
		}
	}
}
