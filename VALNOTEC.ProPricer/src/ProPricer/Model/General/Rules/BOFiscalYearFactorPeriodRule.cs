/*
 * For an average spread method with explicit fiscal year factors, checks that each factor's year
 * falls inside the spread period converted to fiscal years by the parent proposal. The first year
 * outside that period marks the FiscalYearFactor property invalid and stops the check. Non-average
 * methods and default factors pass. The rule declares a dependency on the factors, the start and
 * end dates and the spread method.
 */
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.General.Rules
{
	public sealed class BOFiscalYearFactorPeriodRule : BOValidationRule
	{
		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			SpreadInfo spread = ((ISpreadContainer)component).Spread;

			SpreadBuffer buffer = spread.GetBuffer();

			if (buffer.Method.IsAverage())
			{
				FYFactorsHolder fyFactors = spread.GetFiscalYearFactors();
				if (fyFactors.ContainsFactors)
				{
					TimePeriod fyPeriodInternal = component.ParentProposal.ToFiscalYearPeriodInternal(buffer.Period);
					
					foreach (KeyValuePair<int, double> pair in fyFactors)
					{
						if (!fyPeriodInternal.Includes(TimeFrame.FromYear(pair.Key)))
						{
							errorInfo.InvalidProperties.Add(PropertyIds.FiscalYearFactor, BOPropertyDescription.FiscalYearFactor);
							errorInfo.Message = BOPropertyExceptionMessage.FiscalYearFactorsOutsideSpreadPeriod;
							return false;
						}
					}

				}
			}

			return true;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(PropertyIds.FiscalYearFactor, PropertyIds.StartDate, PropertyIds.EndDate, PropertyIds.SpreadMethod);
		}
	
	}
}
