/*
 * Describes a required decimal factor with a precision of 6. If no id is given, PropertyIds.Factor
 * is used. The lower bound 0 is excluded and no upper value is given, so 0 is refused.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOFactorPropertyDescriptor<TObject> : BODecimalPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BOFactorPropertyDescriptor(BOPropertyId id = null)
			: base(id ?? PropertyIds.Factor) { }

		protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

		/// <summary>
		/// Not sealed: the resource group and resource set factor subclasses replace it with an
		/// open range.
		/// </summary>
		protected override ValueRange<double> CoreGetRange(IComponentContext context)
		{
			return Range(0, null, RangeBounds.Exclusive);
		}

		protected override int? CoreGetPrecision(IComponentContext context) => 6;
	}
}
