/*
 * Describes a proposal rate-band reference whose access is checked against the override-rate-band
 * security target instead of the base target.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOProposalRateBandOverridePropertyDescriptor<TObject> : BOProposalRateBandPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		private protected BOProposalRateBandOverridePropertyDescriptor(BOPropertyId id = null)
			: base(id) { }
		
		protected override SecurityTarget GetSecurityTarget() => SecurityTarget.OverrideRateBand;
	}
}
