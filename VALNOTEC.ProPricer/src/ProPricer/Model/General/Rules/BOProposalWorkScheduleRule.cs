/*
 * Validates that a work schedule property holds a schedule present in the proposal's work schedule
 * table. Undefined or null values pass. Validate records an error entry with the property's id,
 * description and value, while EnsureValidValue runs the same static check and throws an
 * invalid-value exception carrying the message.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.General.Rules
{ 
	public class BOProposalWorkScheduleRule : BOValidationRule
	{
		private IBOPropertyDescriptor<WorkSchedule> property;

		internal BOProposalWorkScheduleRule(IBOPropertyDescriptor<WorkSchedule> property)
		{
			this.property = property;
		}

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(property.Id);
		}

		internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			if (property.IsUndefined(component))
				return true; //empty property

			var value = property.GetValue(component);

			// errorInfo.Message receives the static check's message directly and stays null on
			// success.
			if (Validate(component, value, out errorInfo.Message)) 
				return true; //valid

			//invalid property
			errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(component), value);
			return false;
		}

		internal static bool Validate(IBOComponent target, WorkSchedule value, out string errorMessage)
		{
			errorMessage = null;

			if (value == null)
				return true; //empty property

			var table = target.GetProposal().WorkScheduleTable;
			// Without a table, any non-null schedule fails, since there is nothing to find it in.
			if (table != null && table.Elements.Find(value) != null)
			{
				return true; //valid
			}

			//invalid property
			errorMessage = BOPropertyExceptionMessage.WorkSchedule_NotInProposalTable;
			return false;
		}

		internal static void EnsureValidValue(IBOPropertyDescriptor property, IBOComponent component, WorkSchedule value)
		{
			string errorMessage;
			if (Validate(component, value, out errorMessage))
				return; //valid value

			//invalid value
			throw BOPropertyExceptions.InvalidValue(component, property, value, errorMessage);
		}

	}
}
