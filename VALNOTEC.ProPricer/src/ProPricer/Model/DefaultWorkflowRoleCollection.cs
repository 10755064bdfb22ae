/*
 * Holds the DefaultWorkflowRole items of a ProposalDefaults object and exposes its manager as a
 * DefaultWorkflowRoleManager.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class DefaultWorkflowRoleCollection : UniqueNamedEntity<ProposalDefaults, DefaultWorkflowRoleCollection, DefaultWorkflowRole, DefaultWorkflowRoleData, DefaultWorkflowRoleDataBuffer, BOEditContext<DefaultWorkflowRoleDataBuffer>>.BMCollection
	{
		private DefaultWorkflowRoleCollection() { }

		internal new DefaultWorkflowRoleManager Manager
		{ get { return (DefaultWorkflowRoleManager)base.Manager; } }

		/// <summary>
		/// The name index can hold several roles under one name; this returns the first one, in
		/// FindAll order, whose isAdmin is false, or null when every match is an admin role or none
		/// exists.
		/// </summary>
		internal DefaultWorkflowRole FindUserDefined(string name)
		{
			foreach (DefaultWorkflowRole role in nameIndex.FindAll(name))
			{ if (!role.isAdmin) return role; }
			return null;
		}
	}
}
