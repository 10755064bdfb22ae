/*
 * Holds one user's permission overrides on a locked proposal, keyed by the pair of proposal id and
 * user id. The constructor either loads stored content or starts a New entity with an empty data
 * buffer. Its edit lifecycle keeps the stored id and the New flag in step with whether the buffer
 * holds any overrides. A fresh id is assigned when editing begins, and on commit or cancel the New
 * flag and id are brought back in line with the buffer. OnSave chooses delete, create or update
 * from that same state. Locks cover the entity key and put read locks on the proposal and user,
 * and UndoEditCommand snapshots id, New flag and original buffer so an edit can be rolled back.
 */
using System;
using VALNOTEC;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.BusinessObject;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	public sealed partial class LockedProposalPermissionInfo
	: BusinessEntity<LockedProposalPermissionData>
	, IKeyProvider<(EntityId ProposalId, EntityId UserId)>
	, ICorePermissionInfo
	{
		internal static class LoadDataFlags
		{
			/// <summary>
			/// Load flag for loading by user, defined as CoreDataFlags.Master1.
			/// </summary>
			internal const CoreDataFlags ByUser = CoreDataFlags.Master1;
		}

		internal new abstract class DataFlags
		: PermissionInfo.DataFlags
		{
			protected DataFlags() : base() { }
		}

		private sealed class Descriptor
		: BODescriptor
		{
			public Descriptor() : base() { }
		}

		private LockedProposalPermissionInfoManager manager;
		private Proposal proposal;
		private User user;
		private LockedProposalPermissionInfoDataBuffer dataBuffer;
		private BOEditContext<LockedProposalPermissionInfoDataBuffer> editContext;

		/// <summary>
		/// A default content has null Data, so omitting content takes the new-entity path instead
		/// of Initialize.
		/// </summary>
		internal LockedProposalPermissionInfo(LockedProposalPermissionInfoManager manager, Proposal proposal, User user, DataRecord<LockedProposalPermissionData> content = default(DataRecord<LockedProposalPermissionData>))
		{
			this.manager = manager;
			this.proposal = proposal;
			this.user = user;

			OnPreInitialize();

			if (content.Data != null)
			{
				Initialize(content);
			}
			else
			{
				BeginInitialize();

				// The new buffer is marked with the same Master and Detail flags that
				// SupportedDataFlags reports.
				dataBuffer.DataFlags = CoreDataFlags.Master|CoreDataFlags.Detail;
				// A fresh instance is both New and Persistent; New is cleared only by a commit
				// with overrides or by an external update.
				SetStateFlags(StateFlags.New|StateFlags.Persistent, true);

				EndInitialize();
			}
		}

		internal override CoreDataFlags SupportedDataFlags { get { return CoreDataFlags.Master|CoreDataFlags.Detail; } }

		public static BODescriptor GetDescriptor() { return BODescriptor.GetDescriptor<LockedProposalPermissionInfo>(); }
		protected sealed override BODescriptor GetComponentDescriptor() { return GetDescriptor(); }
		protected override BOValidationRule[] GetValidationRules() { return Array<BOValidationRule>.Empty; }

		internal LockedProposalPermissionInfoDataBuffer DataBuffer { get { return this.dataBuffer; } }
		protected override BODataBuffer CreateDataBuffer() { return new LockedProposalPermissionInfoDataBuffer(); }
		protected sealed override BODataBuffer GetDataBuffer() { return this.dataBuffer; }
		protected sealed override void SetDataBuffer(BODataBuffer value) { this.dataBuffer = (LockedProposalPermissionInfoDataBuffer)value; }
		internal BOEditContext<LockedProposalPermissionInfoDataBuffer> EditContext { get { return this.editContext; } }
		protected sealed override BOEditContext CreateEditContext() { return new BOEditContext<LockedProposalPermissionInfoDataBuffer>(); }
		protected sealed override BOEditContext GetEditContext() { return this.editContext; }
		protected override void SetEditContext(BOEditContext value) { this.editContext = (BOEditContext<LockedProposalPermissionInfoDataBuffer>)value; }

		public Null ParentCollection { get { return null; } }
		protected override CoreCollection GetParentCollection() { return null; }
		public Workspace Parent { get { return this.manager.ParentManager.Item; } }
		internal Workspace ParentEntity { get { return this.Parent; } }
		protected override CoreObject GetParentObject() { return this.Parent; }

		/// <summary>
		/// The entity is accessible only while the base check, the proposal and the user are all
		/// accessible.
		/// </summary>
		protected override bool CoreIsAccessible()
		{
			return base.CoreIsAccessible() && this.Proposal.IsAccessible() && this.User.IsAccessible();
		}

		/// <summary>
		/// Whenever the queried flags include New, Modified is masked out of the result. For
		/// example, a query for New|Modified returns at most New.
		/// </summary>
		internal override StateFlags GetStateFlags(StateFlags flags)
		{
			var retVal = base.GetStateFlags(flags);
			if ((flags & StateFlags.New) != 0)
			{
				retVal &= ~StateFlags.Modified;
			}

			return retVal;
		}

		internal bool IsNew()
		{
			return (this.state & StateFlags.New) != 0;
		}

		/// <summary>
		/// The key uses the proposal and user ids rather than this.id, so it stays stable while the
		/// id is assigned or nulled across edits.
		/// </summary>
		protected override LockKey GetLockKey()
		{
			return LockKey.Create<LockedProposalPermissionInfo>(this.proposal.Id, this.user.Id);
		}
		protected override void PutLock(ref LockRequest request, LockType type)
		{
			// No locks are requested at all unless both the proposal and the user are persistent.
			if (!this.proposal.IsPersistent() || !this.user.IsPersistent())
			{
				return;
			}

			request.Add(this.GetLockKey(), type);

			// The proposal and user get read locks whatever lock type this entity requests.
			CoreComponent.PutComponentLocks(proposal, ref request, LockType.Read);
			CoreComponent.PutComponentLocks(user, ref request, LockType.Read);
		}

		internal LockedProposalPermissionInfoManager Manager { get { return this.manager; } }
		public Proposal Proposal { get { return this.proposal; } }
		public User User { get { return this.user; } }
		public (EntityId ProposalId, EntityId UserId) Key { get { return (this.proposal.Id, this.user.Id); } }

		public bool ContainsOverrides()
		{
			using (this.OpenSynchronizationScope())
			{
				this.EnsureIsAccessible();
				return ContainsOverridesInternal();
			}
		}

		/// <summary>
		/// An empty buffer means the user has only defaults, so any non-empty buffer counts as
		/// overrides.
		/// </summary>
		internal bool ContainsOverridesInternal()
		{
			return !this.dataBuffer.IsEmpty();
		}

		public void RestoreDefaults()
		{
			using (this.OpenSynchronizationScope())
			{
				this.EnsureIsEditing();

				// Reset reports whether anything was cleared, so ContentChanged fires only when
				// the content actually changed.
				if (this.dataBuffer.Reset())
				{
					base.ContentChanged();
				}
			}
		}

		protected override PermissionSet GetPermissionsCore() { return SecurityManager.GetPermissions(SecurityTarget.Proposal_PermissionInfo, this.Proposal); }
		protected override void UpdateContent(LockedProposalPermissionData source) { this.dataBuffer.UpdateContent(source); }
		protected override void PushContent(LockedProposalPermissionData target)
		{
			// The key ids are written onto the DTO before the buffer's own fields are copied.
			target.ProposalId = this.Proposal.Id;
			target.UserId = this.User.Id;
			this.dataBuffer.PushContent(target);
		}

		protected override void UpdateModificationFlags()
		{
			// Only the Detail flag is tracked, by comparing the current buffer with the snapshot
			// taken when editing began.
			this.editContext.SetModificationFlags(CoreDataFlags.Detail, !this.dataBuffer.Equals(this.editContext.OriginalDataBuffer));
		}

		protected override void OnInitializeNew() { }

		protected override void InitializeEditContext()
		{
			base.InitializeEditContext();

			// A new entity gets a fresh id every time editing begins; DisposeEditContext removes
			// it again on cancel or on an empty commit.
			if (this.IsNew())
			{
				this.id = EntityId.NewId();
			}
		}

		/// <summary>
		/// After a commit, a new entity that is not empty becomes stored; an entity left empty is New
		/// with a null id, matching the delete issued by OnSave. On cancel, a new entity drops the
		/// id it got when editing began.
		/// </summary>
		protected override void DisposeEditContext(BOEditOperationResult editResult)
		{
			base.DisposeEditContext(editResult);

			switch (editResult)
			{
				case BOEditOperationResult.Commit:
					if (this.IsNew() && !this.dataBuffer.IsEmpty())
					{
						this.SetStateFlags(StateFlags.New, false);
					}
					else if (this.dataBuffer.IsEmpty())
					{
						this.SetStateFlags(StateFlags.New, true);
						this.id = EntityId.Null;
					}

					break;

				// Any result other than Commit is handled here.
				default:
					if (this.IsNew())
					{
						this.id = EntityId.Null;
					}

					break;
			}
		}

		/// <summary>
		/// Edits join the proposal's edit context when it has one, so they commit or roll back with
		/// the proposal.
		/// </summary>
		protected override BOEditContext GetParentTransactionContext() { return this.proposal.EditContext ?? base.GetParentTransactionContext(); }

		internal override BOUndoCommand GetUndoEditCommand() { return new UndoEditCommand(this); }

		protected override void OnSave(Transaction transaction)
		{
			// An empty buffer always produces a delete, even for a New entity, so clearing every
			// override removes the stored record. A non-empty New entity is created, and otherwise
			// it is updated.
			if (this.dataBuffer.IsEmpty())
			{
				this.PushDeleteCommand(transaction);
			}
			else if (this.IsNew())
			{
				this.PushCreateCommand(transaction);
			}
			else
			{
				this.PushUpdateCommand(transaction);
			}
		}

		/// <summary>
		/// Create, update and delete commands are addressed by this.id, not by the proposal and
		/// user pair.
		/// </summary>
		internal override Modification GetCreateCommand(LockedProposalPermissionData data) { return Modification.CreateEntity<LockedProposalPermissionInfo, LockedProposalPermissionData>(this.id, data); }
		internal sealed override Modification GetUpdateCommand(LockedProposalPermissionData data) { return Modification.UpdateEntity<LockedProposalPermissionInfo, LockedProposalPermissionData>(this.id, data); }
		internal override Modification GetDeleteCommand() { return Modification.DeleteEntity<LockedProposalPermissionInfo, LockedProposalPermissionData>(this.id); }

		/// <summary>
		/// Undoes an edit by restoring the id, New flag and buffer captured when the command was
		/// built. The target's edit context must still exist at construction, because the snapshot
		/// is its OriginalDataBuffer.
		/// </summary>
		private sealed class UndoEditCommand
		: BOUndoCommand
		{
			private EntityId targetId;
			private bool targetIsNew;
			private LockedProposalPermissionInfoDataBuffer targetData;

			internal UndoEditCommand(LockedProposalPermissionInfo target) : base(target)
			{
				this.targetId = target.id;
				this.targetIsNew = target.IsNew();
				this.targetData = target.editContext.OriginalDataBuffer;
			}

			internal LockedProposalPermissionInfo Target { get { return (LockedProposalPermissionInfo)this.target; } }

			protected override void OnExecute()
			{
				var target = this.Target;

				// If the target is already disposed there is nothing to restore, so the snapshot
				// is just released.
				if (target.IsDisposed())
				{
					this.targetData.Dispose();
				}
				else
				{
					target.id = this.targetId;
					target.SetStateFlags(StateFlags.New, this.targetIsNew);
					target.RestoreDataBuffer(this.targetData);

					// The restored state is announced so that listeners see the rollback.
					target.ContentChanged();
				}
			}

			protected override void OnDispose()
			{
				this.targetData.Dispose();
			}

			protected override void OnRelease()
			{
				// Drops the snapshot reference without disposing it, unlike OnDispose.
				this.targetData = null;
				base.OnRelease();
			}
		}
	}
}
