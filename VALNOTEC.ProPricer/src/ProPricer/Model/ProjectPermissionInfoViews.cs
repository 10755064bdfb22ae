/*
 * Provides two views over the project permission manager: one is anchored on a project and looks
 * up users, the other is anchored on a user and looks up projects. Both call the manager with the
 * project first and the user second. Each view builds its key with its own parent's id first.
 */
using VALNOTEC;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.BusinessObject;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class ProjectPermissionInfoProjectView
	: ProjectPermissionInfoView<Project, User>
	{
		internal ProjectPermissionInfoProjectView(Project parent) : base(parent) { }

		/// <summary>
		/// The project view keeps the (projectId, userId) order.
		/// </summary>
		protected override (EntityId, EntityId) GetKey(EntityId projectId, EntityId userId) { return (projectId, userId); }

		protected sealed override ProjectPermissionInfo GetPermissionInfoCore(User target) { return manager.GetItem(Parent, target); }
		internal sealed override bool GetAllowView(User target) { return manager.GetAllowView(Parent, target); }
	}
	public sealed class ProjectPermissionInfoUserView
	: ProjectPermissionInfoView<User, Project>
	{
		internal ProjectPermissionInfoUserView(User parent) : base(parent) { }

		/// <summary>
		/// The user view swaps the order to (userId, projectId), so its parent comes first.
		/// </summary>
		protected override (EntityId, EntityId) GetKey(EntityId projectId, EntityId userId) { return (userId, projectId); }

		/// <summary>
		/// The arguments are reordered so that the manager always gets the project, then the user.
		/// </summary>
		protected sealed override ProjectPermissionInfo GetPermissionInfoCore(Project target) { return manager.GetItem(target, Parent); }
		internal sealed override bool GetAllowView(Project target) { return manager.GetAllowView(target, Parent); }
	}
}
