/*
 * Singleton context implementing the security controller and both suppression markers. As the
 * current context, it lifts workflow and property restrictions and accepts every permission demand
 * without effect.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
	internal sealed class SuppressSecurityContext : ISecurityController, ISuppressWorkflowSecurity, ISuppressPropertySecurity
	{
		#region Constructors

		private SuppressSecurityContext()
		{ }

		#endregion


		#region Specific Properties

		public static readonly SuppressSecurityContext Instance = new SuppressSecurityContext();

		#endregion


		#region Specific Methods

		public void DemandPermissions(CoreComponent component, PermissionSet items)
		{ }

		#endregion
	}
}
