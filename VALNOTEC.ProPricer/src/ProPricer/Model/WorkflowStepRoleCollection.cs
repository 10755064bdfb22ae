/*
 * Holds the roles assigned to one workflow step. The collection is read-only unless the parent
 * step's type supports roles, and Contains checks whether a given role is already assigned.
 */
#region Using directives


using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

#endregion

namespace VALNOTEC.ProPricer.Model {
	public sealed class WorkflowStepRoleCollection
		: ChildEntity<WorkflowStep, WorkflowStepRoleCollection, WorkflowStepRole, WorkflowStepData.Role,
				 WorkflowStepDataBuffer.StepRole, BOSpreadEditContext<WorkflowStepDataBuffer.StepRole>>.BMCollection {

		private WorkflowStepRoleCollection() {
		}

		#region Overrides

		protected override bool IsReadOnlyCore() {
			// Read-only whenever the parent step's type does not support roles.
			return !Parent.Type.SupportsRoles();
		}

		#endregion

		#region Exposed members

		public bool Contains(WorkflowRole role) {
			// A linear scan comparing each item's Role with == against the given role; it returns
			// false for an empty collection.
			foreach (var item in items)
				if (item.Role == role)
					return true;
			return false;
		}

		#endregion
	}
}
