/*
 * Validates a burden cost element used as a rate modifier against the work schedule chosen on the
 * same component. The modifier's Position must be found among the rate modifiers of that schedule
 * in the proposal's work schedule table. The rule holds the two property descriptors it reads and
 * depends on both. Undefined or null modifiers pass, and EnsureValidValue applies the same check
 * but throws instead of filling an error.
 */
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.General.Rules
{
	public class BOProposalRateModifierRule : BOValidationRule
	{
		private IBOPropertyDescriptor<WorkSchedule> workScheduleProperty;
		private IBOPropertyDescriptor<BurdenCostElement> rateModifierProperty;

		internal BOProposalRateModifierRule(IBOPropertyDescriptor<WorkSchedule> workScheduleProperty, IBOPropertyDescriptor<BurdenCostElement> rateModifierProperty)
		{
			this.workScheduleProperty = workScheduleProperty;
			this.rateModifierProperty = rateModifierProperty;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(workScheduleProperty.Id, rateModifierProperty.Id);
		}

		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			if (rateModifierProperty.IsUndefined(component))
				return true; //empty property

			var value = rateModifierProperty.GetValue(component);
			if (value == null)
				return true; //empty property

			var workSchedule = workScheduleProperty.GetValue(component);
			// The message is written straight into errorInfo and stays null when the value is
			// valid.
			if (Validate(component, workSchedule, value, out errorInfo.Message))
				return true; //valid

			//invalid property
			errorInfo.InvalidProperties.Add(rateModifierProperty.Id, rateModifierProperty.GetDescription(component), value);
			return false;
		}

		private static bool Validate(IBOComponent target, WorkSchedule workSchedule, BurdenCostElement rateModifier, out string errorMessage)
		{
			errorMessage = null;

			if (RateModifierExists(target, workSchedule, rateModifier.Position))
				return true; //valid

			//invalid property
			errorMessage = BOPropertyExceptionMessage.RateModifier_NotInWorkSchedule;
			return false;
		}

		internal static bool RateModifierExists(IBOComponent target, WorkSchedule workSchedule, int rateModifier)
		{
            // Any missing link in the chain turns the result into null and so into false: no
            // table, a schedule absent from the table, or no modifier at that position.
            return target.GetProposal().WorkScheduleTable?.Elements.Find(workSchedule)?.RateModifiers.FindCore(rateModifier) != null;
		}

		internal static void EnsureValidValue(IBOPropertyDescriptor property, IBOComponent component, WorkSchedule workSchedule, BurdenCostElement rateModifier)
		{
			if (rateModifier == null)
				return; //empty property

			string errorMessage;
			if (Validate(component, workSchedule, rateModifier, out errorMessage))
				return; //valid property

			//invalid property
			throw BOPropertyExceptions.InvalidValue(component, property, rateModifier, errorMessage);
		}

	}
}
