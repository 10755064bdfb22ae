/*
 * Holds the permission details of one role, keyed by the role's own Id. Initialize binds the
 * parent, runs pre-initialization, and then loads data. A role not yet persisted gets empty data
 * marked Master and Detail; otherwise the data is pulled from DataManager. Updates are sent as an
 * UpdateEntity modification under the same id. Every change is reported to the parent role before
 * the base handling runs.
 */
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Business Entity class for child details of Role model
	/// </summary>
	public sealed class RolePermissionInfo : Core.EntityModels.PermissionInfo
	{
		#region Construction

		private RolePermissionInfo() { }

		/// <summary>
		/// The order matters here: Parent is set before OnPreInitialize, and id is copied from the
		/// parent before PullContent, which looks the data up by id.
		/// </summary>
		internal void Initialize(Role parent)
		{
			Parent = parent;

			OnPreInitialize();

			id = parent.Id;
			DTO.PermissionInfoData initData;

			if (!parent.IsPersistent())
			{
				initData = new DTO.PermissionInfoData();
				// The empty data is flagged Master and Detail, the same parts a persistent role
				// pulls in the other branch.
				initData.DataFlags = CoreDataFlags.Master | CoreDataFlags.Detail;
			}
			else
			{
				initData = PullContent(CoreDataFlags.Master | CoreDataFlags.Detail);
			}

			base.Initialize(initData);
		}

		public static BODescriptor GetDescriptor()
		{
			return BODescriptor.GetDescriptor<RolePermissionInfo>();
		}

		protected override BODescriptor GetComponentDescriptor()
		{
			return GetDescriptor();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the parent object.
		/// </summary>
		public Role Parent
		{
			get;
			private set;
		}

		internal Role ParentEntity => Parent;

		protected override CoreObject GetParentObject() => Parent;

		/// <summary>
		/// Permission info is never locked on its own.
		/// </summary>
		protected override bool IsLockable() => false;

		#endregion

		#region Operations

		internal sealed override Modification GetUpdateCommand(DTO.PermissionInfoData data) =>
			Modification.UpdateEntity<RolePermissionInfo, DTO.PermissionInfoData>(id, data);

		protected override DTO.PermissionInfoData PullContent(CoreDataFlags flags) =>
			DataManager.GetEntityData<RolePermissionInfo, DTO.PermissionInfoData>(id, flags);

		internal void RefreshContent()
		{
			// Reloads both the master and detail parts, then raises ContentChanged. That change
			// reaches the parent role through OnChanged.
			UpdateContent(PullContent(CoreDataFlags.Master | CoreDataFlags.Detail));
			ContentChanged();
		}

		protected override void OnChanged()
		{
			Parent.OnPermissionInfoChanged();
			base.OnChanged();
		}

		protected override PermissionInfoType GetPermissionInfoType() => PermissionInfoType.Role;

		/// <summary>
		/// Log entries carry the parent role's log name.
		/// </summary>
		protected override string GetLogName(BODataBuffer source) => Parent.GetLogName();

		#endregion
	}
}
