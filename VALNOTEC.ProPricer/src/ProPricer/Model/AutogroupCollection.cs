/*
 * Holds a proposal's autogroups and can fill them from the workspace's default autogroups.
 * RestoreDefaults deletes the current items and adds the defaults inside one committed
 * transaction, while InitializeDefaults only adds them with no transaction. Both set the
 * LoadingDefaults flag while they work, so OnChanged neither marks the collection modified nor
 * passes changes to the base. Validation mode is on while the Validating flag is set or while the
 * proposal's ApplyAutogroups setting is on; in that mode new items need a direct rate table.
 * Permissions are derived from the proposal's CER info permissions.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class AutogroupCollection : ResourceGroupAssignmentDefinition<Proposal, AutogroupCollection, Autogroup, AutogroupData, AutogroupDataBuffer, ResourceGroupAssignmentDefinitionEditContext<AutogroupDataBuffer>, AutogroupDerivativeResourceCollection, AutogroupDerivativeResource>.BMCollection, ISupportDefaults
	{
		#region Construction

		private AutogroupCollection()
			: base() { }

		#endregion

		#region Properties

		internal AutogroupManager Manager
		{
			get { return (AutogroupManager)base.Manager; }
		}

		#endregion

		#region Security

		protected override PermissionSet GetPermissionsCore()
		{
			// Derive from the proposal's CER info permissions.
			return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(),
				this.ComponentContext.GetPermissions(SecurityTarget.Proposal_CerInfo));
		}

		#endregion

		#region IEntityCollection

		/// <summary>
		/// A null item, as in a reset, or an item not in an edit marks the collection modified; an
		/// item still being edited does not.
		/// </summary>
		protected override void OnChanged(CoreCollectionChangedEventArgs e)
		{
			if (StateIsAnyOf(StateFlags.Loading | StateFlags.LoadingDefaults))
				return;

			if (e.Item == null || !((Autogroup)e.Item).IsEditing())
			{
				SetStateFlags(StateFlags.Modified);
			}

			base.OnChanged(e);
		}

		/// <summary>
		/// Adding is allowed when validation mode is off, or when the proposal has a direct rate
		/// table.
		/// </summary>
		protected override Boolean IsAddableCore()
		{
			return (!MustValidate() || ParentProposal.DirectRateTable != null);
		}

		#endregion

		#region Methods

		internal bool MustValidate()
		{
			return
				StateIs(StateFlags.Validating) ||
				ParentProposal.DataBuffer.ApplyAutogroups;
		}

		/// <summary>
		/// An empty collection returns before the Validating flag is set. Otherwise the flag stays
		/// on while each autogroup is checked, so MustValidate returns true during the checks.
		/// </summary>
		internal void EnsureCanActivate()
		{
			if (items.Count == 0)
				return;

			SetStateFlags(StateFlags.Validating, true);
			try
			{
				foreach (Autogroup autogroup in items)
					autogroup.EnsureCanActivate();
			}
			finally
			{
				// Cleared in finally so an autogroup that throws does not leave the collection in
				// validation mode.
				SetStateFlags(StateFlags.Validating, false);
			}
		}

		public void RestoreDefaults()
		{
			// Without a CER table the existing autogroups are kept unchanged.
			if (ParentProposal.CerTable == null)
				return;

			using (this.OpenSynchronizationScope())
			{
				EnsureCanModify();
				EnsureStateCondition(!IsEditing());

				Transaction transaction = BeginTransaction();

				// Suppresses OnChanged for each delete and add, so the rebuild is announced only
				// by the single Reset below.
				SetStateFlags(StateFlags.LoadingDefaults);
				try
				{
					DeleteCore(items);
					AddDefaults();

					transaction.Commit();
				}
				finally
				{
					// Disposed whether or not Commit was reached.
					transaction.Dispose();

					SetStateFlags(StateFlags.LoadingDefaults, false);
				}

				ContentChanged(CoreCollectionChangedEventArgs.Reset);
			}
		}

		/// <summary>
		/// Unlike RestoreDefaults, this deletes nothing, opens no transaction and raises no Reset.
		/// </summary>
		internal void InitializeDefaults()
		{
			SetStateFlags(StateFlags.LoadingDefaults);
			try
			{
				AddDefaults();
			}
			finally
			{
				SetStateFlags(StateFlags.LoadingDefaults, false);
			}
		}

		/// <summary>
		/// Adds one autogroup for each default whose resource group can be resolved and is an
		/// element of the proposal's CER table; other defaults are skipped.
		/// </summary>
		private void AddDefaults()
		{
			CerTable cerTable = ParentProposal.CerTable;
			if (cerTable == null)
				return;

			using (SecurityContext.CurrentScope.SuppressPropertySecurity())
			{
				// NOTE: Autogroup holds a reference to a ResourceGroup which can be either local or global to the proposal.

				ResourceGroupLibrary referenceLibrary = null;

				// A non-global library holds its own group instances, so each default group is
				// looked up by name in it. The library is opened here and closed in the finally
				// block.
				if (!ParentProposal.Library.IsGlobal)
				{
					referenceLibrary = ParentProposal.Library.ResourceGroups;
					referenceLibrary.Open();
				}

				try
				{
					foreach (DefaultAutogroup defaultAutogroup in ParentWorkspace.ProposalDefaults.Autogroups.items)
					{
						var referenceGroup = defaultAutogroup.ResourceGroup;

						if (referenceLibrary != null)
						{
							// NOTE: Map the group by name to the matching instance in this library.

							referenceGroup = referenceLibrary.Find(referenceGroup.Name);
						}

						if (referenceGroup == null)
							continue;

						if (cerTable.Elements.Find(referenceGroup) == null)
							continue;

						// If any assignment or EndEdit fails, the new item is cancelled and the
						// error rethrown. Autogroups added before it remain; in RestoreDefaults
						// the transaction is then not committed.
						Autogroup newAutogroup = AddNew();
						try
						{
							newAutogroup.ResourceGroup = referenceGroup;

							newAutogroup.Position = defaultAutogroup.Position;
							newAutogroup.TaskType = defaultAutogroup.TaskType;

							newAutogroup.EndEdit();
						}
						catch
						{
							newAutogroup.CancelEdit();
							throw;
						}
					}
				}
				finally
				{
					if (referenceLibrary != null)
						referenceLibrary.Close();
				}
			}
		}

		#endregion
	}
}
