/*
 * Base rule that applies when the subclass reports itself active and the spread method is
 * discrete. It compares the spread's total amount with the subclass's target total after rounding
 * both to the spread's default precision, and on a mismatch reports through SetErrorInfo. Validate
 * first stores the component as an ISpreadContainer so the subclass methods can read it.
 */
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.General.Rules
{
	public abstract class BODiscreteSpreadTotalAmountRule : BOValidationRule
	{
		protected ISpreadContainer component;

		protected abstract bool IsActive();
		protected abstract double GetTotalAmount();
		internal abstract void SetErrorInfo(ref BOValidationRuleError errorInfo);

		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			this.component = (ISpreadContainer)component;

			SpreadInfo spread = this.component.Spread;

			if (IsActive())
			{
				if (spread.Method.IsDiscrete())
				{
					double total = spread.TotalAmount;
					double target = GetTotalAmount();

					int precision = spread.DefaultPrecision;

					if (PPMath.Round(total, precision) != PPMath.Round(target, precision))
					{
						SetErrorInfo(ref errorInfo);
						return false;
					}
				}
			}

			return true;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(PropertyIds.SpreadMethod, PropertyIds.Amount);
		}

	}
}
