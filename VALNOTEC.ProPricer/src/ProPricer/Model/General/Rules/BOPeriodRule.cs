using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General.Rules
{
	using VALNOTEC.ProPricer.General;

	/// <summary>
	/// Provides a validation rule for checking if a Period is valid.
	/// </summary>
	public class BOPeriodRule : BOValidationRule
	{
		protected IBODatePropertyDescriptor periodStart;
		protected IBODatePropertyDescriptor periodEnd;

		/// <summary>
		/// Initializes a new instance of the <see cref="BOPeriodRule"/> class.
		/// </summary>
		/// <param name="periodStart">The start of the date range.</param>
		/// <param name="periodEnd">The end of the date range.</param>
		internal BOPeriodRule(IBODatePropertyDescriptor periodStart, IBODatePropertyDescriptor periodEnd)
		{
			this.periodStart = periodStart;
			this.periodEnd = periodEnd;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(periodStart.Id, periodEnd.Id);
		}

		/// <summary>
		/// A period with a missing start or end is not checked. Otherwise the end may not come
		/// before the start, and the end is marked invalid.
		/// </summary>
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			if (periodStart.IsUndefined(component) || periodEnd.IsUndefined(component))
				return true;

			var start = periodStart.GetValue(component);
			var end = periodEnd.GetValue(component);
			if (start.CompareTo(end) <= 0)
				return true;

			errorInfo.InvalidProperties.Add(periodEnd.Id, periodEnd.GetDescription(component), end);
			errorInfo.Message = GetErrorMessage(component, periodStart, periodEnd);
			return false;
		}

		internal static string GetErrorMessage(BusinessObject component,
			IBODatePropertyDescriptor periodStart, IBODatePropertyDescriptor periodEnd)
		{
			// The end description comes before the start description in the format arguments, so
			// the order must match the PeriodStartEnd message placeholders.
			return ExceptionMessage.Format(BOExceptionMessage.PeriodStartEnd,
				periodEnd.GetDescription(component), periodStart.GetDescription(component));
		}
	}

	/// <summary>
	/// Provides a validation rule for checking that a base date extended by a number of months stays within the period
	/// </summary>
	/// <requirement id="PPWCF1-3691"/>
	public class BOBaseDateExtendRule : BOValidationRule
	{
		private IBODatePropertyDescriptor baseDateProperty;
		private IBONumericPropertyDescriptor<int> extendProperty;

		/// <summary>
		/// Initializes a new instance of the <see cref="BOBaseDateExtendRule"/> class.
		/// </summary>
		/// <param name="baseDate">The base start date of a the base/extend period.</param>
		/// <param name="extend">The number of months to extend the base date.</param>
		internal BOBaseDateExtendRule(IBODatePropertyDescriptor baseDate, IBONumericPropertyDescriptor<int> extend)
		{
			baseDateProperty = baseDate;
			extendProperty = extend;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(baseDateProperty.Id, extendProperty.Id);
		}

		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			var period = baseDateProperty.GetPeriod(component);
			var baseDate = baseDateProperty.GetValue(component);
			var extend = extendProperty.GetValue(component);
			// The last month covered is the base date plus extend minus one. For example, a base
			// of month 1 extended by 12 months must have month 12 within the period. The value is
			// not checked as undefined here, unlike in the other rules.
			if (period.Includes(baseDate + (extend - 1)))
				return true;

			// The extend property is marked invalid, not the base date.
			errorInfo.InvalidProperties.Add(extendProperty.Id, extendProperty.GetDescription(component), extend);
			errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.BaseDateExtend,
				baseDateProperty.GetDescription(component), extendProperty.GetDescription(component), period);
			return false;
		}
	}
}
