/*
 * Binds the unique-named-entity manager to the default workflow roles kept on ProposalDefaults,
 * and reads and replaces that object's workflowRoles field. Unlike the workflow step manager
 * beside it, it adds no load-time sorting and leaves the inherited loader unchanged. Its private
 * constructor bars new from outside code.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = DefaultWorkflowRole;  // Ease sub-managers generic type referral without hurting usage elegancy.

	sealed class DefaultWorkflowRoleManager: UniqueNamedEntity<ProposalDefaults, DefaultWorkflowRoleCollection, DefaultWorkflowRole, DefaultWorkflowRoleData, DefaultWorkflowRoleDataBuffer, BOEditContext<DefaultWorkflowRoleDataBuffer>>.BMManager
	{
		#region Constructor(s)
		DefaultWorkflowRoleManager() {}
		#endregion


		#region Abstraction Implementation
		protected override DefaultWorkflowRoleCollection GetCollectionValue(ProposalDefaults parent) { return parent.workflowRoles; }
		protected override void SetCollectionValue(ProposalDefaults parent, DefaultWorkflowRoleCollection value) { parent.workflowRoles = value; }
		#endregion
	}
}
