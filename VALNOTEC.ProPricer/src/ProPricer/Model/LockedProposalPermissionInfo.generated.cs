/*
 * Supplies change notification, unloading, external update and delete handling, pinning and the
 * permission-info interface members for the locked-proposal permission entity. External changes
 * keep the id and New flag consistent with the edit-time rules: an update gives a new entity its
 * stored id, and a delete turns a stored entity back into an empty New one.
 */
using System;
using VALNOTEC;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.Managers;
using static VALNOTEC.ProPricer.Model.General.BusinessObject;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class LockedProposalPermissionInfo
	{
		public event EventHandler Changed;

		protected override void OnChanged()
		{
			// The proposal's default task permission info is notified before the base handling and
			// the Changed subscribers.
			if (this.Proposal.defaultTaskPermissionInfo != null)
			{
				this.Proposal.defaultTaskPermissionInfo.OnLockedPermissionInfoChanged(this);
			}

			base.OnChanged();
			if (this.Changed != null) { this.Changed.SafeInvoke(this); }
		}

		internal override void UnloadContent()
		{
			this.manager.Unload(this);
		}

		internal void ApplyExternalUpdate(DataRecord<LockedProposalPermissionData> content)
		{
			// A New entity adopts the stored id and stops being New before the incoming data is
			// applied.
			if (this.IsNew())
			{
				this.id = content.Id;
				this.SetStateFlags(StateFlags.New, false);
			}

			base.ApplyExternalUpdate(content.Data);
		}

		internal void ApplyExternalDelete()
		{
			// A delete on an entity that is already New is ignored, so no ContentChanged fires for
			// it.
			if (!this.IsNew())
			{
				this.id = EntityId.Null;
				this.SetStateFlags(StateFlags.New, true);
				this.dataBuffer.Reset();
				this.ContentChanged();
			}
		}

		protected override void OnPinned()
		{
			base.OnPinned();
			// Only the user is pinned along with this entity; the proposal is not.
			CoreComponent.SafePin(this.User);
		}

		protected override void OnUnpinned()
		{
			base.OnUnpinned();
			CoreComponent.SafeUnpin(this.User);
		}

		PermissionInfoType IPermissionInfo.Type { get { return PermissionInfoType.LockedProposal; } }
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] PermissionInfoDataBuffer ICorePermissionInfo.DataBuffer { get { return this.dataBuffer; } }
	}
}
