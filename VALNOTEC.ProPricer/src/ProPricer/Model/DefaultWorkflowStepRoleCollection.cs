/*
 * Holds the roles assigned to one default workflow step. The collection is read-only when the
 * parent step's type does not support roles, and it can be searched for a given workflow role.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EditContexts;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;

	public sealed class DefaultWorkflowStepRoleCollection : ChildEntity<DefaultWorkflowStep, DefaultWorkflowStepRoleCollection, DefaultWorkflowStepRole, DefaultWorkflowStepData.Role, DefaultWorkflowStepDataBuffer.StepRole, BOSpreadEditContext<DefaultWorkflowStepDataBuffer.StepRole>>.BMCollection
	{
		private DefaultWorkflowStepRoleCollection() { }

		protected override bool IsReadOnlyCore()
		{
			// Whether the collection is read-only follows the parent step's type, so it changes
			// only when that type changes.
			return !Parent.Type.SupportsRoles();
		}

		public bool Contains(DefaultWorkflowRole role)
		{
			// A linear scan using == on each item's Role; an empty collection returns false.
			foreach (DefaultWorkflowStepRole item in items)
			{
				if (item.Role == role)
					return true;
			}

			return false;
		}
	}
}
