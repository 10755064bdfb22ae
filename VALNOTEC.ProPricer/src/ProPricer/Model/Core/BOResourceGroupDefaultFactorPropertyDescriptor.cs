/*
 * Describes a resource group default factor. A missing id becomes PropertyIds.DefaultFactor, and
 * because a non-null id reaches the base, the base's Factor default is skipped.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOResourceGroupDefaultFactorPropertyDescriptor<TObject> : BOResourceGroupFactorPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BOResourceGroupDefaultFactorPropertyDescriptor(BOPropertyId id = null)
			: base(id ?? PropertyIds.DefaultFactor) { }
	}
}
