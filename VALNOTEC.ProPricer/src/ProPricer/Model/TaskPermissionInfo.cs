/*
 * Holds one task's permission info, whose default permissions come from the proposal's
 * `DefaultTaskPermissionInfo`, reached through `Parent.Parent`. While this object is open, that
 * default info is opened and cached; otherwise it is looked up on each call. The default info
 * reports its changes through `OnDefaultPermissionInfoChanged`, and this object's own changes are
 * passed on to the task. Copying moves exported content into a target that has passed a context
 * check.
 */
namespace VALNOTEC.ProPricer.Model {

	using ICopyProcessor = VALNOTEC.ProPricer.Model.Core.ICopyProcessor<TaskPermissionInfo, VALNOTEC.ProPricer.Model.Operations.CopyOptions>;

	[global::VALNOTEC.ProPricer.Model.Core.BODescriptorType(typeof(global::VALNOTEC.ProPricer.Model.Core.EntityModels.TaskPermissionInfo<Task, TaskPermissionInfo>.Descriptor))]
	public sealed class TaskPermissionInfo : global::VALNOTEC.ProPricer.Model.Core.EntityModels.TaskPermissionInfo<Task, TaskPermissionInfo>, ICopyProcessor, global::VALNOTEC.ProPricer.Model.Operations.ICopyable<TaskPermissionInfo> {

		/// <summary>
		/// Set only between `OnOpen` and `UnloadContent` or `OnDispose`.
		/// </summary>
		private DefaultTaskPermissionInfo defaultPermissionProvider;

		private TaskPermissionInfo() { }

		/// <summary>
		/// Data that is passed in is used as is. When it is null, a fresh DTO flagged Master is
		/// created.
		/// </summary>
		internal void Initialize(Task parent, global::VALNOTEC.ProPricer.Data.Core.DTO.TaskPermissionInfoData data = null) {
			OnPreinitialize(parent);
			var ownData = data;
			if (data == null) {
				ownData = new global::VALNOTEC.ProPricer.Data.Core.DTO.TaskPermissionInfoData();
				ownData.DataFlags = global::VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master;
			}
			base.Initialize(ownData);
		}

		/// <summary>
		/// Users cannot set their own task permissions; any other user can.
		/// </summary>
		protected override bool CanSetPermissionsCore(User user) {
			return !global::VALNOTEC.ProPricer.Model.General.Extensions.IsCurrentUser(user);
		}

		/// <summary>
		/// Here the base class opens first and the default provider second.
		/// </summary>
		protected override void OnOpen() {
			base.OnOpen();
			OpenDefaultPermissionProvider();
		}

		internal override void UnloadContent() {
			CloseDefaultPermissionProvider();
			base.UnloadContent();
		}

		protected override void OnDispose() {
			CloseDefaultPermissionProvider();
			base.OnDispose();
		}

		protected override void OnChanged() {
			Parent.OnPermissionInfoChanged();
			base.OnChanged();
		}

		/// <summary>
		/// Called by the proposal-level info when it changes, so this task's derived permissions
		/// are treated as changed too.
		/// </summary>
		internal void OnDefaultPermissionInfoChanged() {
			ContentChanged();
		}

		/// <summary>
		/// The user's actual permissions from the proposal-level info, ANDed with
		/// `ApplicablePermissions`.
		/// </summary>
		protected override global::VALNOTEC.ProPricer.Data.PermissionSet GetDefaultPermissions(User user) {
			return GetDefaultPermissionProvider().GetActualPermissions(user) & ApplicablePermissions;
		}

		/// <summary>
		/// Whether security applies is decided at the proposal level, not per task.
		/// </summary>
		internal override bool IsActive() {
			return GetDefaultPermissionProvider().IsActive();
		}

		/// <summary>
		/// Prefers the cached open instance and otherwise looks it up through the task and
		/// proposal.
		/// </summary>
		private DefaultTaskPermissionInfo GetDefaultPermissionProvider() {
			return defaultPermissionProvider ?? GetDefaultPermissionProviderCore();
		}

		private DefaultTaskPermissionInfo GetDefaultPermissionProviderCore() {
			return Parent.Parent.DefaultTaskPermissionInfo;
		}

		/// <summary>
		/// Does nothing if already open. The field is set only after `Open` succeeds.
		/// </summary>
		private void OpenDefaultPermissionProvider() {
			var p = defaultPermissionProvider;
			if (p != null) {
				return;
			}
			p = GetDefaultPermissionProviderCore();
			p.Open();
			defaultPermissionProvider = p;
		}

		/// <summary>
		/// Clears the field before `Close`, so repeated calls from unload and dispose close it only
		/// once.
		/// </summary>
		private void CloseDefaultPermissionProvider() {
			var p = defaultPermissionProvider;
			if (p == null) {
				return;
			}
			defaultPermissionProvider = null;
			p.Close();
		}
		/// <summary>
		/// Copies with `CopyOptions.Default`.
		/// </summary>
		public void CopyTo(TaskPermissionInfo target) {
			global::VALNOTEC.ProPricer.Model.Core.Extensions.DoCopyTo<TaskPermissionInfo, global::VALNOTEC.ProPricer.Model.Operations.CopyOptions>(this, target, global::VALNOTEC.ProPricer.Model.Operations.CopyOptions.Default);
		}

		public void CopyTo(TaskPermissionInfo target, global::VALNOTEC.ProPricer.Model.Operations.CopyOptions options) {
			global::VALNOTEC.ProPricer.Model.Core.Extensions.DoCopyTo<TaskPermissionInfo, global::VALNOTEC.ProPricer.Model.Operations.CopyOptions>(this, target, options);
		}

		/// <summary>
		/// Copies nothing when `options.Content` is false. Otherwise it checks the target's
		/// copy-operation context, then exports this content and imports it into the target with
		/// `CoreDataFlags.None`.
		/// </summary>
		void ICopyProcessor.CopyTo(TaskPermissionInfo target, global::VALNOTEC.ProPricer.Model.Operations.CopyOptions options) {
			if (!options.Content) {
				return;
			}
			global::VALNOTEC.ProPricer.Model.Operations.CopyUtils.EnsureCorrectContext<TaskPermissionInfo>(global::VALNOTEC.ProPricer.Model.General.Extensions.GetService<global::VALNOTEC.ProPricer.Model.Operations.TaskCopyOperation>(target.editContext), this, target);
			var data = ExportContent();
			target.ImportContent(data, global::VALNOTEC.ProPricer.Data.Core.CoreDataFlags.None);
		}
	}
}
