using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General.Rules
{
	/// <summary>
	/// Provides a validation rule for requiring two properties to be both valid or both undefined
	/// </summary>
	/// <requirement id="PPWCF1-2902"/>
	public sealed class BORequiredTogetherRule : BOValidationRule
	{
		private IBOPropertyDescriptor first;
		private IBOPropertyDescriptor second;

		/// <summary>
		/// Initializes a new instance of the <see cref="BORequiredTogetherRule"/> class.
		/// </summary>
		/// <param name="first">The first property.</param>
		/// <param name="second">The second property.</param>
		internal BORequiredTogetherRule(IBOPropertyDescriptor first, IBOPropertyDescriptor second)
		{
			this.first = first;
			this.second = second;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(first.Id, second.Id);
		}

		/// <summary>
		/// Validates the business object into this rule.
		/// </summary>
		/// <param name="component">The business object.</param>
		/// <param name="errorInfo">Information describing the error.</param>
		/// <seealso href="OperationResultRuleError.htm">OperationResultRuleError</seealso>
		/// <requirement id="PPWCF1-2902">Validate each rule in response to the ValiadateMethod property</requirement>
		/// <requirement id="PPWCF1-2902.1">Validate every rule when ValiadeAll or ValidateBeforeSave ValidateMethod values are passed.</requirement>
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			// The rule does not apply when either property is undefined for this component.
			if (first.IsUndefined(component) || second.IsUndefined(component))
				return true;

			bool firstPresence = first.HasValue(component);
			bool secondsPresence = second.HasValue(component);

			// The rule passes when both have values or both are empty, and fails only when exactly
			// one is set.
			if (firstPresence == secondsPresence)
				return true;

			// The property that has a value is named as the reason. The empty property is the one
			// marked invalid.
			var valid = firstPresence ? first : second;
			var invalid = !firstPresence ? first : second;

			errorInfo.InvalidProperties.Add(invalid.Id, invalid.GetDescription(component));
			errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.RequiredTogether,
				invalid.GetDescription(component), valid.GetDescription(component));

			return false;
		}
	}
}
