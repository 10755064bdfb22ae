/*
 * Collection of a proposal's resource allocations that keeps an explicit item order, can be
 * reordered by a calculation order, and marks itself modified when items change.
 */
using System;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model
{
	using Core.Managers;
	using Core.EntityModels;
	using Core.DataBuffers;

	using General;
	using Data.Core.DTO;
	using Core.Security;
	using Core;

	public sealed class ResourceAllocationCollection : UniqueNamedEntity<
		Proposal, ResourceAllocationCollection,
		ResourceAllocation, ResourceAllocationData, ResourceAllocationDataBuffer, BOEditContext<ResourceAllocationDataBuffer>>.BMCollection
	{
        #region Construction (DS Included)
		private ResourceAllocationCollection()
		{
		}
		#endregion

		#region Properties
		internal new ResourceAllocationManager Manager
		{
			// Casts the base manager, so a manager of any other type would throw
			// InvalidCastException.
			get { return (ResourceAllocationManager)base.Manager; }
		}
		#endregion

		#region Misc Methods
		protected override PermissionSet GetPermissionsCore()
		{
			return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_ResourceAllocationInfo));
		}
		#endregion

		protected override void OnChanged(CoreCollectionChangedEventArgs e)
		{
			// Changes raised while loading or loading defaults neither set Modified nor reach the
			// base handler.
			if (StateIsAnyOf(StateFlags.Loading | StateFlags.LoadingDefaults)) return;
			// A change with no item, or for an item not being edited, sets Modified; a change for
			// an item under edit leaves the flag unchanged.
			if (e.Item == null || !((ResourceAllocation)e.Item).IsEditing()) SetStateFlags(StateFlags.Modified, true);

			base.OnChanged(e);
		}

		#region Preconditions (DS Excluded)
		protected override bool IsAddableCore()
		{
			// Allocations can be added only once the proposal has a direct rate table.
			return (ParentProposal.DirectRateTable != null);
		}

		protected override bool KeepItemOrder()
		{
			return true;
		}
		#endregion

		#region Miscellaneous Methods (DS Included)
		public void UpdateCalculationOrder(Func<ResourceAllocation, int> provider)
		{
			// Passes UpdateItemOrder a provider that gives each allocation an integer.
			UpdateItemOrder(provider);
		}
		#endregion
	}
}
