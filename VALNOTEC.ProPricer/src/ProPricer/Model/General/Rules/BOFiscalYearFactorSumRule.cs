/*
 * Checks that explicit fiscal year factors add up to 1 after rounding to the spread's factor
 * precision; with no explicit factors the check passes. The private Validate computes the sum, the
 * BusinessObject overload turns a failure into an error message that includes the sum, and the
 * static overload without an error object lets other code test a spread directly.
 */
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.General.Rules
{ 
	public sealed class BOFiscalYearFactorSumRule : BOValidationRule
	{
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			double sum;

			if (Validate(((ISpreadContainer)component).Spread, out sum)) 
				return true; //valid

			//invalid value
			errorInfo.InvalidProperties.Add(PropertyIds.FiscalYearFactor, BOPropertyDescription.FiscalYearFactor);
			errorInfo.Message = ExceptionMessage.Format(BOPropertyExceptionMessage.FYFactorsSumShouldBeOne, sum);
			return false;
		}

		private static bool Validate(SpreadInfo spread, out double sum)
		{
			sum = 0.0;

			FYFactorsHolder holder = spread.GetFiscalYearFactors();
			if(!holder.ContainsFactors) 
				return true; //default factors

			foreach(KeyValuePair<int, double> pair in holder) 
			{
				sum += pair.Value;
			}

			// E.g. factors 0.3333, 0.3333 and 0.3334 round to 1.0 at precision 4 and pass.
			if (PPMath.Round(sum, spread.GetFYFactorPrecision()) == 1.0)
				return true; //valid

			return false;
		}

		internal static bool Validate(SpreadInfo spread)
		{
			double sum;
			return Validate(spread, out sum);
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(PropertyIds.FiscalYearFactor);
		}

	}
}
