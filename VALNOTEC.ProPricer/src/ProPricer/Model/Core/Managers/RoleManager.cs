/*
 * Manages the workspace's roles by binding the roles field to the generic business-entity manager,
 * and holds the per-role permission-info sub-manager.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0055 : Role を扱う BO#0055 のブロックを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class RoleManager : EntityModels.BusinessEntity<Workspace, RoleCollection, Role, RoleData, RoleDataBuffer, BOEditContext<RoleDataBuffer>>.BMManager
	{
		private RolePermissionInfoManager permissionInfoManager;

		private RoleManager() { }

		/// <summary>
		/// Adds nothing to the base initialization, and the permission sub-manager is not created
		/// here.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// The permission sub-manager is created on first access.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RolePermissionInfoManager PermissionInfo
		{
			// The debugger steps over this getter rather than into it.
			[DebuggerStepThrough]
			get { return GetSubManager(ref permissionInfoManager); }
		}

		protected override RoleCollection GetCollectionValue(Workspace parent) => parent.roles;
		protected override void SetCollectionValue(Workspace parent, RoleCollection value) => parent.roles = value;
	}
}
