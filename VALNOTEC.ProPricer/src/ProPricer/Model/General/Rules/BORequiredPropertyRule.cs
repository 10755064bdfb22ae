using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General.Rules
{

	/// <summary>
	/// Provides a validation rule for tracking if a business object property value is required
	/// </summary>
	public class BORequiredPropertyRule : BOValidationRule
	{
		/// <summary>
		/// Holds the descriptor of the property that must have a value, and decides both when the
		/// rule applies and how the error is labelled.
		/// </summary>
		protected IBOPropertyDescriptorBase sf;

		/// <summary>
		/// Initializes a new instance of the <see cref="BORequiredPropertyRule"/> class.
		/// </summary>
		/// <param name="property">The required property.</param>
		internal BORequiredPropertyRule(IBOPropertyDescriptorBase property)
		{
			sf = property;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(sf.Id);
		}

		protected virtual bool IsValid(BusinessObject component)
		{
			// The rule passes when the property is not required for this component. A value is
			// demanded only when it is required.
			return !sf.IsRequired(component) || sf.HasValue(component);
		}

		/// <summary>
		/// Validates the business object into this rule.
		/// </summary>
		/// <param name="component">The business object.</param>
		/// <param name="errorInfo">Information describing the error.</param>
		/// <seealso href="OperationResultRuleError.htm">OperationResultRuleError</seealso>
		/// <requirement id="PPWCF1-2136">Validate each rule in response to the ValiadateMethod property</requirement>
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			// An undefined property is never reported as missing. The order of checks means
			// IsValid is not even called in that case.
			if (sf.IsUndefined(component) || IsValid(component))
				return true;

			// Only this one property is reported as invalid, under its description for this
			// component.
			errorInfo.InvalidProperties.Add(sf.Id, sf.GetDescription(component));
			errorInfo.Message = BOPropertyExceptionMessage.ValueRequired;

			return false;
		}
	}
}
