/*
 * Manages the workflow roles of a Proposal through its workflowRoles field. The users assigned to
 * each role are handled by a WorkflowRoleUserManager, exposed as the User property and obtained
 * through GetSubManager from its backing field.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class WorkflowRoleManager :
		BusinessEntity<Proposal, WorkflowRoleCollection, WorkflowRole, WorkflowRoleData, WorkflowRoleDataBuffer,
			BOEditContext<WorkflowRoleDataBuffer>>.BMManager
	{
		private WorkflowRoleManager() { }

		private WorkflowRoleUserManager userManager;

		protected override WorkflowRoleCollection GetCollectionValue(Proposal parent) => parent.workflowRoles;

		protected override void SetCollectionValue(Proposal parent, WorkflowRoleCollection value) => parent.workflowRoles = value;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal WorkflowRoleUserManager User => GetSubManager(ref userManager);
	}
}
