/*
 * Manages the users of each WorkflowRole through the role's users field. The generic base manager
 * does the loading and editing, and WorkflowRoleManager exposes this manager as its User
 * sub-manager.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class WorkflowRoleUserManager :
		BusinessEntity<WorkflowRole, WorkflowRoleUserCollection, WorkflowRoleUser, WorkflowRoleUserData,
			WorkflowRoleUserDataBuffer, BOEditContext<WorkflowRoleUserDataBuffer>>.BMManager
	{
		private WorkflowRoleUserManager() { }

		protected override WorkflowRoleUserCollection GetCollectionValue(WorkflowRole parent) => parent.users;

		protected override void SetCollectionValue(WorkflowRole parent, WorkflowRoleUserCollection value) => parent.users = value;
	}
}
