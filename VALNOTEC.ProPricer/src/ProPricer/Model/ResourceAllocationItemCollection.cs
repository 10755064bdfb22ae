/*
 * Stores the allocation items of a resource allocation and keeps a second hash index keyed by each
 * item's assignment identity. The storage hooks keep identityIndex in step with the base storage
 * on initialize, add, remove, clear and dispose. Find builds an identity key from the resource,
 * field values, burden pool, rate band, currency and calendar. It then scans the items that share
 * the key's hash for an equal identity. New items can be added only while the parent proposal has
 * a direct rate table.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class ResourceAllocationItemCollection : ChildEntity<
		ResourceAllocation, ResourceAllocationItemCollection, ResourceAllocationItem, 
		ResourceAllocationData.Item, ResourceAllocationDataBuffer.Item, 
		Core.EditContexts.BOSpreadEditContext<ResourceAllocationDataBuffer.Item>
	>.BMCollection
	{
		#region "{Algorithm index}"
		/// <summary>
		/// Stores each item's index handle on the item itself. The key is the item's identity, or
		/// the default identity when the item has no data buffer, and currencies are compared by
		/// actual value.
		/// </summary>
		private sealed class IdentityIndexController : IBOKeyIndexController<ResourceAssignmentIdentityBuffer, ResourceAllocationItem>
		{
			public static readonly IdentityIndexController Instance = new IdentityIndexController();
			private IdentityIndexController() { }
			public BOKeyIndex<ResourceAssignmentIdentityBuffer, ResourceAllocationItem>.Handle GetHandle  (ResourceAllocationItem item)                                                      { return item.identityIndexHandle;                                       }
			public void                                                                         SetHandle  (ResourceAllocationItem item, BOKeyIndex<ResourceAssignmentIdentityBuffer, ResourceAllocationItem>.Handle value) { item.identityIndexHandle = value;                     }
			public ResourceAssignmentIdentityBuffer                                             GetKey     (ResourceAllocationItem item)                                                      { return (item.DataBuffer == null) ? default(ResourceAssignmentIdentityBuffer) : item.DataBuffer.Info.Identity; }
			public Int32                                                                        GetHashCode(ResourceAssignmentIdentityBuffer key)                                                     { return key.GetHashCode();                                              }
			public Boolean                                                                      Equals     (ResourceAssignmentIdentityBuffer x, ResourceAssignmentIdentityBuffer y)               { return x.Equals(y, CurrencyComparison.ActualValue);                    }
		}
		#endregion

		#region "{Algorithm index members}"
		internal BOKeyIndex<ResourceAssignmentIdentityBuffer, ResourceAllocationItem> identityIndex;
		#endregion

		#region "{Creation / desctruction}"
		private ResourceAllocationItemCollection()
		{
		}

		protected override Boolean IsAddableCore()
		{
			// Adding items is refused whenever the parent proposal has no direct rate table.
			return ParentProposal.DirectRateTable != null;
		}

		protected override void CoreInitializeItemStorage(Int32 capacity)
		{
			base.CoreInitializeItemStorage(capacity);
			identityIndex = new BOKeyIndex<ResourceAssignmentIdentityBuffer, ResourceAllocationItem>(ResourceAllocationItemCollection.IdentityIndexController.Instance);
		}

		protected override void CoreClearItemStorage()
		{
			base.CoreClearItemStorage();
			identityIndex.Clear();
		}

		protected override void CoreDisposeItemStorage()
		{
			base.CoreDisposeItemStorage();
			identityIndex.TrimToZero();
		}

		protected override void CoreAddItem(ResourceAllocationItem item)
		{
			base.CoreAddItem(item);
			identityIndex.Add(item);
		}

		protected override void CoreRemoveItem(ResourceAllocationItem item)
		{
			base.CoreRemoveItem(item);
			identityIndex.Remove(item);
		}
		#endregion

		#region "{Public members}"
		public ResourceAllocationItem Find(IBaseResource resource, Func<IResourceFieldDefinition, IResourceFieldStandardValue> resourceFields, Func<IResourceFieldDefinition, IResourceFieldStandardValue> resourceAssignmentFields, BurdenPool burdenPool, RateBand rateBand, Currency currency = null, AccountingCalendar calendar = null)
		{
			using (var OpenScope = OpenAccessibleScope())
			{
				// While editing, the indexes are refreshed first, so identities changed during the
				// edit can still be found.
				if (IsEditing())
				{
					EditManager.UpdateIndexes(this);
				}

				// Without a band rate table, the rate band is ignored, and the key is built as if
				// no band had been given.
				if (ParentProposal.ActualBandRateTable == null)
				{
					rateBand = null;
				}

				var identity = new ResourceAssignmentIdentityBuffer.Key(ParentProposal, resource, resourceFields, resourceAssignmentFields, burdenPool, rateBand, currency, calendar);
				
				// The hash only narrows the search, so each candidate is compared in full. The
				// first equal identity is returned, and null is returned when none matches.
				foreach (var Item in this.identityIndex.FindAllByHashCode(identity.GetHashCode()))
				{
					if (identity.Equals(Item.DataBuffer.Info.Identity))
					{
						return Item;
					}
				}
			}
			return null;
		}
		#endregion
	}
}
