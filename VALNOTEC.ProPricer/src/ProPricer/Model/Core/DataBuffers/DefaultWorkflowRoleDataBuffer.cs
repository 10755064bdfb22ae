/*
 * Holds a default workflow role's data: the standard buffer fields plus the actions the role is
 * allowed to take.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;


namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class DefaultWorkflowRoleDataBuffer : BOStandardDataBuffer
	{
		private DefaultWorkflowRoleDataBuffer() { }

		internal WorkflowAllowedActions AllowedActions;
	}
}
