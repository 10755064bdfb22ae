/*
 * Describes a required Resource reference on a proposal component. Each subclass supplies the
 * component's rate band.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOProposalResourcePropertyDescriptor<TObject> : BOResourcePropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		protected abstract RateBand GetRateBandValue(TObject component);

		internal BOProposalResourcePropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

		protected override void EnsureValidValue(TObject component, BOPropertyValue<Resource> value)
		{
			base.EnsureValidValue(component, value);
			// The last argument is true only when ValidateRateCurrency is true, the component has
			// no rate band and its proposal has no actual band rate table. Because && stops early,
			// GetRateBandValue is not called when the flag is false.
			BOProposalResourceRule.EnsureValidValue(this, component, value.Value, ValidateRateCurrency && GetRateBandValue(component) == null && component.GetProposal().ActualBandRateTable == null);
		}

		/// <summary>
		/// A subclass can override this with false so the rule never checks the rate currency.
		/// </summary>
		protected virtual bool ValidateRateCurrency => true;
	}
}
