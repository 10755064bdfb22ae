/*
 * Describes a reference to a RateBand. If no id is given, PropertyIds.RateBand is used. The
 * constructor is private protected, so only derived classes in this assembly can create one.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOProposalRateBandPropertyDescriptor<TObject> : BOReferencePropertyDescriptor<TObject, RateBand>
		where TObject : IBOComponent
	{
		private protected BOProposalRateBandPropertyDescriptor(BOPropertyId id = null)
			: base(id ?? PropertyIds.RateBand) { }
		
		/// <summary>
		/// The property is undefined when the data model has no rate bands, or when the context's
		/// proposal has no actual band rate table.
		/// </summary>
		protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => !DataModel.SupportsRateBand || context.Proposal.ActualBandRateTable == null;

		protected override void EnsureValidValue(TObject component, BOPropertyValue<RateBand> value)
		{
			// The general reference checks run before the rate-band rule.
			base.EnsureValidValue(component, value);
			BOProposalRateBandRule.EnsureValidValue(this, component, value.Value);
		}
	}
}
