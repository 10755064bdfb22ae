/*
 * Holds the proposal-wide default task permissions and mirrors two of the proposal's flags:
 * `ApplyTaskSecurityInternal` decides whether task security is active, and `Locked` decides where
 * default permissions come from. Initialize snapshots both flags and registers this object as a
 * proposal change listener, so `OnProposalChanged` can later compare old and new values and notify
 * the proposal's `tasks` or mark the content changed. When locked, permissions come from a
 * locked-permission view; otherwise they come from the user's own permission info. `OnOpen` opens
 * and caches that locked view, and `UnloadContent` or `OnDispose` closes it again.
 */
namespace VALNOTEC.ProPricer.Model {
	using ICorePermissionInfo = VALNOTEC.ProPricer.Model.Core.ICorePermissionInfo;
	using IProposalChangeListener = VALNOTEC.ProPricer.Model.Core.IProposalChangeListener;

	using DataFlags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags;

	[global::VALNOTEC.ProPricer.Model.Core.BODescriptorType(typeof(global::VALNOTEC.ProPricer.Model.Core.EntityModels.TaskPermissionInfo<Proposal, DefaultTaskPermissionInfo>.Descriptor))]
	public sealed class DefaultTaskPermissionInfo : global::VALNOTEC.ProPricer.Model.Core.EntityModels.TaskPermissionInfo<Proposal, DefaultTaskPermissionInfo>, IProposalChangeListener {

		/// <summary>
		/// Snapshot of `Parent.ApplyTaskSecurityInternal`, returned by `IsActive` and refreshed by
		/// `OnProposalChanged`.
		/// </summary>
		private bool active;
		/// <summary>
		/// Snapshot of `Parent.Locked`; when true, default permissions are read from the locked
		/// provider instead of the user's own permission info.
		/// </summary>
		private bool applyLockedPermissions;
		/// <summary>
		/// Set only while this object is open. When it is null, `GetLockedPermissionProvider` looks
		/// the view up on each call.
		/// </summary>
		private LockedProposalPermissionInfoProposalView lockedPermissionProvider;

		private DefaultTaskPermissionInfo() { }

		/// <summary>
		/// A persistent proposal loads its stored Master data, while a new one starts from an empty
		/// DTO flagged Master. The flags are snapshotted before listener registration, so the first
		/// `OnProposalChanged` compares against the values seen here.
		/// </summary>
		internal void Initialize(Proposal parent) {
			OnPreinitialize(parent);
			if (parent.IsPersistent()) {
				base.Initialize(PullContent(DataFlags.Master));
			} else {
				base.Initialize(new global::VALNOTEC.ProPricer.Data.Core.DTO.TaskPermissionInfoData() { DataFlags = DataFlags.Master });
			}
			applyLockedPermissions = parent.Locked;
			active = parent.ApplyTaskSecurityInternal;
			parent.SubEntityManager.RegisterChangeListener(this);
		}

		protected override global::VALNOTEC.ProPricer.Data.Core.DTO.TaskPermissionInfoData PullContent(global::VALNOTEC.ProPricer.Data.Core.CoreDataFlags flags) {
			return DataManager.GetEntityData<DefaultTaskPermissionInfo, global::VALNOTEC.ProPricer.Data.Core.DTO.TaskPermissionInfoData>(id, flags);
		}

		/// <summary>
		/// At the proposal level, any user may set the default task permissions; compare
		/// `TaskPermissionInfo`, which excludes the current user.
		/// </summary>
		protected override bool CanSetPermissionsCore(User user) {
			return true;
		}

		/// <summary>
		/// Opens and caches the locked view before the base class finishes opening.
		/// </summary>
		protected override void OnOpen() {
			OpenLockedPermissionProvider();
			base.OnOpen();
		}

		/// <summary>
		/// Unload and dispose both close the locked view; `CloseLockedPermissionProvider` is a
		/// no-op when it is already closed, so reaching both is harmless.
		/// </summary>
		internal override void UnloadContent() {
			CloseLockedPermissionProvider();
			base.UnloadContent();
		}

		protected override void OnDispose() {
			CloseLockedPermissionProvider();
			base.OnDispose();
		}

		/// <summary>
		/// Task-level permission infos derive from this one, so the proposal's `tasks` is told
		/// first; this is skipped when `tasks` is null.
		/// </summary>
		protected override void OnChanged() {
			if (Parent.tasks != null) {
				Parent.tasks.OnDefaultPermissionInfoChanged();
			}
			base.OnChanged();
		}

		/// <summary>
		/// Reads the user's container permissions for the Task security target from the chosen
		/// provider, then ANDs them with `ApplicablePermissions`, so the result never contains a
		/// permission outside that set.
		/// </summary>
		protected override global::VALNOTEC.ProPricer.Data.PermissionSet GetDefaultPermissions(User user) {
			return GetDefaultPermissionProvider(user).DataBuffer.GetContainerPermissions(global::VALNOTEC.ProPricer.Model.Core.Security.SecurityDescriptor.GetInfo(global::VALNOTEC.ProPricer.Model.General.SecurityTarget.Task)) & ApplicablePermissions;
		}

		internal override bool IsActive() {
			return active;
		}

		private void OnActiveChanged() {
			if (Parent.tasks != null) {
				Parent.tasks.OnSecurityModeChanged();
			}
		}

		/// <summary>
		/// Both flags are recomputed before either notification fires, so handlers see consistent
		/// state. An activity change notifies the tasks of the new security mode; a lock change
		/// marks content changed because the permission source switches. Both notifications can
		/// fire in one call.
		/// </summary>
		void IProposalChangeListener.OnProposalChanged() {
			var oldActive = active;
			var oldApplyLocked = applyLockedPermissions;

			active = Parent.ApplyTaskSecurityInternal;
			applyLockedPermissions = Parent.Locked;

			if (oldActive != active) {
				OnActiveChanged();
			}
			if (oldApplyLocked != applyLockedPermissions) {
				ContentChanged();
			}
		}

		/// <summary>
		/// Locked permission data only affects results while `applyLockedPermissions` is true, so
		/// changes to it are ignored otherwise.
		/// </summary>
		internal void OnLockedPermissionInfoChanged(LockedProposalPermissionInfo info) {
			if (applyLockedPermissions) {
				ContentChanged();
			}
		}

		private ICorePermissionInfo GetDefaultPermissionProvider(User user) {
			if (!applyLockedPermissions) {
				var info = user.PermissionInfo;
				return info;
			}
			return GetLockedPermissionProvider(user);
		}

		/// <summary>
		/// Uses the cached open view when present. Otherwise, the current user's locked info is
		/// looked up on the user object, keyed by proposal, and any other user's is looked up on
		/// the proposal, keyed by user.
		/// </summary>
		private ICorePermissionInfo GetLockedPermissionProvider(User user) {
			if (lockedPermissionProvider != null) {
				return lockedPermissionProvider.GetPermissionInfo(user, false);
			}
			var proposal = Parent;
			if (global::VALNOTEC.ProPricer.Model.General.Extensions.IsCurrentUser(user)) {
				return user.LockedProposalPermissionInfo.GetPermissionInfo(proposal, false);
			}
			return proposal.LockedPermissionInfo.GetPermissionInfo(user, false);
		}

		/// <summary>
		/// Returns early if the view is already open. The field is assigned only after `Open`
		/// returns, so a throwing `Open` leaves it null.
		/// </summary>
		private void OpenLockedPermissionProvider() {
			var p = lockedPermissionProvider;
			if (p != null) {
				return;
			}
			p = Parent.LockedPermissionInfo;
			p.Open();
			lockedPermissionProvider = p;
		}

		/// <summary>
		/// The field is cleared before `Close` is called, so even if `Close` throws, a second call
		/// will not close the same view again.
		/// </summary>
		private void CloseLockedPermissionProvider() {
			var p = lockedPermissionProvider;
			if (p == null) {
				return;
			}
			lockedPermissionProvider = null;
			p.Close();
		}
	}
}
