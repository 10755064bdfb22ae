/*
 * Keeps the per-user permission overrides of a single folder as an editable business entity whose
 * id is the owning folder's id, with the overrides held in a data buffer. Reads open a
 * synchronization scope, check that this entity and the user are accessible, and then ask the
 * buffer for actual or default permissions. Writes also require edit mode, mask the requested set
 * to ApplicablePermissions and call ContentChanged only when the buffer reports a change. On save,
 * read locks on each user key in the buffer are pushed into the transaction before the base save
 * runs, and change notices go to the parent folder before Changed subscribers.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	[BMRedirectParent]
	public sealed class FolderPermissionInfo : BusinessEntity<FolderPermissionInfoData, FolderPermissionInfoDataBuffer, BOEditContext<FolderPermissionInfoDataBuffer>>, IParentContent, INotifyChanged
	{
		/// <summary>
		/// Both SetPermissions overloads AND the requested set with this mask, so a request of
		/// Access|Edit plus any other flag stores only Access|Edit.
		/// </summary>
		public const PermissionSet ApplicablePermissions = PermissionSet.Access | PermissionSet.Edit | PermissionSet.Add | PermissionSet.Delete;


		private Folder parent;


		internal FolderPermissionInfo()
		{ }


		/// <summary>
		/// The parent is stored before OnPreInitialize, and id is copied from the folder, so the
		/// lock key and the update command are keyed by the folder's id; with no data, a fresh
		/// record flagged Master is used.
		/// </summary>
		internal void Initialize(Folder parent, FolderPermissionInfoData data = null)
		{
			this.parent = parent;

			OnPreInitialize();

			id = parent.Id;

			base.Initialize(data ?? new FolderPermissionInfoData { DataFlags = CoreDataFlags.Master });
		}


		public static BODescriptor GetDescriptor()
		{
			return BODescriptor.GetDescriptor<FolderPermissionInfo>();
		}

		protected override BODescriptor GetComponentDescriptor()
		{
			return GetDescriptor();
		}


		public Folder Parent
		{
			get { return parent; }
		}

		/// <summary>
		/// Always null, because this entity hangs directly off its folder rather than sitting in a
		/// collection.
		/// </summary>
		public Null ParentCollection
		{
			get { return null; }
		}


		internal Folder ParentEntity
		{
			get { return parent; }
		}

		protected sealed override CoreObject GetParentObject()
		{
			return parent;
		}

		protected sealed override CoreCollection GetParentCollection()
		{
			return null;
		}


		/// <summary>
		/// The update is keyed by the folder id, which lets UpdateModification.AddTo merge
		/// back-to-back updates.
		/// </summary>
		internal sealed override Modification GetUpdateCommand(FolderPermissionInfoData data)
		{
			return new UpdateModification(id, data);
		}


		protected override void OnInitializeNew()
		{ }


		protected override void UpdateContent(FolderPermissionInfoData source)
		{
			dataBuffer.UpdateContent(source);
		}

		protected override void PushContent(FolderPermissionInfoData target)
		{
			dataBuffer.PushContent(target);
		}

		protected override void OnSave(Transaction transaction)
		{
			// 특정 사용자에 대한 권한을 문서폴더별로 부여하고자 하는 일을 제거하기 위해 해당 사용자에 대한 잠금을 소유해야 한다.

			LockRequest request = default(LockRequest);

			// Gathers a read lock for each user key in the buffer's item set; with no keys the
			// request stays at Count 0.
			foreach (User user in dataBuffer.itemSet.Keys)
				CoreComponent.PutComponentLocks(user, ref request, LockType.Read);

			// DataManager is asked for locks only when something was requested, so an entity with
			// no overrides saves with no extra locks.
			LockSet lockSet = (request.Count != 0) ? DataManager.PutLocks(request) : null;

			// Pushing the locks before base.OnSave keeps them in the transaction while the data is
			// written.
			if (lockSet != null)
				transaction.Push(lockSet, true);

			base.OnSave(transaction);
		}


		protected override void UpdateModificationFlags()
		{
			// Only the Master flag is tracked, set when the buffer differs from the snapshot held
			// by the edit context.
			editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.DataEquals(editContext.OriginalDataBuffer));
		}

		public event EventHandler Changed;

		protected override void OnChanged()
		{
			base.OnChanged();

			// The folder is told first, so it has reacted before the Changed subscribers run.
			Parent.OnPermissionInfoChanged();

			Changed?.SafeInvoke(this);
		}


		protected sealed override BOValidationRule[] GetValidationRules()
		{
			return Array<BOValidationRule>.Empty;
		}


		protected sealed override LockKey GetLockKey()
		{
			// One lock key per folder, built from the parent id with no second part.
			return LockKey.Create<FolderPermissionInfo>((Guid)parent.Id, null);
		}


		protected sealed override PermissionSet GetPermissionsCore()
		{
			return SecurityManager.GetPermissions(SecurityTarget.FolderPermissionInfo, ComponentContext);
		}


		/// <summary>
		/// True when the buffer is non-empty, meaning at least one user has an override.
		/// </summary>
		public bool ContainsOverrides()
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureIsAccessible();

				return !dataBuffer.IsEmpty();
			}
		}

		public bool ContainsOverrides(User user)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureCanGetPermissions(user);

				return dataBuffer.Contains(user);
			}
		}

		
		public PermissionSet GetPermissions(User user)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureCanGetPermissions(user);

				return dataBuffer.GetActualPermissions(user);
			}
		}

		public PermissionSet GetDefaultPermissions(User user)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureCanGetPermissions(user);

				return dataBuffer.GetDefaultPermissions(user);
			}
		}


		/// <summary>
		/// Unlike the setters, this returns false instead of throwing for a null user, an
		/// inaccessible user or the current user.
		/// </summary>
		public bool CanSetPermissions(User user)
		{
			if (user == null)
				return false;

			using (this.OpenSynchronizationScope())
				return user.IsAccessible() && CanSetPermissionsCore(user);
		}

		private bool CanSetPermissionsCore(User user)
		{
			// The current user may never edit their own overrides here.
			return !user.IsCurrentUser();
		}


		public void SetPermissions(User user, PermissionSet value)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureCanSetPermissions(user);

				// ContentChanged fires only when the buffer reports a change, so setting the same
				// value again raises no change notice.
				if (dataBuffer.SetPermissions(user, value & ApplicablePermissions))
					ContentChanged();
			}
		}

		/// <summary>
		/// The bool is forwarded to the buffer with the masked items, instead of a whole
		/// replacement set.
		/// </summary>
		public void SetPermissions(User user, PermissionSet items, bool value)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureCanSetPermissions(user);

				if (dataBuffer.SetPermissions(user, items & ApplicablePermissions, value))
					ContentChanged();
			}
		}


		public void Reset(User user)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureCanSetPermissions(user);

				if (dataBuffer.Reset(user))
					ContentChanged();
			}
		}

		/// <summary>
		/// Clearing every override needs only edit mode and no per-user check.
		/// </summary>
		public void Reset()
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureIsEditing();

				if (dataBuffer.Reset())
					ContentChanged();
			}
		}


		private void EnsureCanGetPermissions(User user)
		{
			EnsureIsAccessible();
			EnsureIsValid(user);
		}

		/// <summary>
		/// Checks run in order: edit mode, then a non-null accessible user, then a state check that
		/// fails for the current user.
		/// </summary>
		private void EnsureCanSetPermissions(User user)
		{
			EnsureIsEditing();

			EnsureIsValid(user);
			EnsureStateCondition(CanSetPermissionsCore(user));
		}


		private static void EnsureIsValid(User user)
		{
			if (user == null)
				throw new ArgumentNullException(nameof(user));

			user.EnsureIsAccessible();
		}


		private sealed class UpdateModification : Modification.EntityUpdate<FolderPermissionInfo, FolderPermissionInfoData>
		{
			internal UpdateModification(EntityId id, FolderPermissionInfoData data)
				: base(id, data)
			{ }


			/// <summary>
			/// An update that directly follows another UpdateModification is merged into it;
			/// otherwise, or for an empty list, it is appended.
			/// </summary>
			internal override void AddTo(ModificationList target)
			{
				if (target.items.Count == 0 || !Merge(target.items.GetAtBack() as UpdateModification, this))
					target.items.Add(this);
			}


			/// <summary>
			/// For each source record, the last target record with the same Id is removed and the
			/// source record is appended, so the latest data per id ends up at the end. With target
			/// [A1,B1] and source [A2], the result is [B1,A2]. Returns false only when the last
			/// list item is not an UpdateModification.
			/// </summary>
			private static bool Merge(UpdateModification target, UpdateModification source)
			{
				if (target == null)
					return false;

				foreach (DataRecord<FolderPermissionInfoData> sourceItem in source.dataSet)
				{
					for (int i = target.dataSet.Count - 1; i >= 0; i--)
					{
						if (sourceItem.Id == target.dataSet[i].Id)
						{
							target.dataSet.Items.RemoveAt(i);
							break;
						}
					}

					target.dataSet.Add(sourceItem);
				}

				return true;
			}
		}


		internal sealed class Descriptor : BODescriptor
		{ }
	}
}
