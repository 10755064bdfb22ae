/*
 * Manages the single permission-info object of each Role, reached by ref through the role's
 * permissionInfo field. New items are initialized from their role. Unloading a role disposes its
 * content directly, and a refresh reloads the item's content.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0068 : RolePermissionInfo を扱う BO#0032 のエンティティを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class RolePermissionInfoManager : BOParentContentManager<Role, RolePermissionInfo, PermissionInfoData>
	{
		private RolePermissionInfoManager() { }

		protected override ref RolePermissionInfo GetItemRef(Role parent) => ref parent.permissionInfo;
		protected override void InitializeItem(RolePermissionInfo target, Role parent) => target.Initialize(parent);

		protected override void UnloadContent(Role parent) => DisposeContent(parent);
		protected override void RefreshItem(RolePermissionInfo item) => item.RefreshContent();
	}
}
