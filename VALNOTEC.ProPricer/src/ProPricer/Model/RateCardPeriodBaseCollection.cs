/*
 * Holds the RateCardPeriodBase items of a rate card period and keeps a resource-keyed hash index
 * in step with item storage: each storage hook calls the base first, then updates the index. Find
 * uses that index to look up the item for a resource, refreshing indexes first while an edit is
 * open. The collection is read-only unless both a labor category and a direct rate table are
 * present.
 */
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;


namespace VALNOTEC.ProPricer.Model
{
    public sealed class RateCardPeriodBaseCollection : BusinessEntity<RateCardPeriod, RateCardPeriodBaseCollection, RateCardPeriodBase, RateCardPeriodBaseData, RateCardPeriodBaseDataBuffer, BOEditContext<RateCardPeriodBaseDataBuffer>>.BMCollection
    {
        /// <summary>
        /// Created in CoreInitializeItemStorage; items are hashed and compared by the Resource of
        /// their data buffer, as IdentityIndexController defines.
        /// </summary>
        internal BOKeyIndex<RateCardPeriodBaseDataBuffer, RateCardPeriodBase> identityIndex;

        private RateCardPeriodBaseCollection() { }


        internal new RateCardPeriodBaseManager Manager
        {
            get { return (RateCardPeriodBaseManager)base.Manager; }
        }

        protected override bool IsReadOnlyCore()
        {
            // Read-only when either the grandparent's labor category or the proposal's direct rate
            // table is null.
            return Parent.Parent.LaborCategory == null || ParentProposal.DirectRateTable == null;
        }

        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            identityIndex = new BOKeyIndex<RateCardPeriodBaseDataBuffer, RateCardPeriodBase>(IdentityIndexController.Instance);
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

        protected override void CoreAddItem(RateCardPeriodBase item)
        {
            base.CoreAddItem(item);
            identityIndex.Add(item);
        }

        protected override void CoreRemoveItem(RateCardPeriodBase item)
        {
            base.CoreRemoveItem(item);
            identityIndex.Remove(item);
        }


        #region Find Methods

        public RateCardPeriodBase Find(Resource resource)
		{
			using (VALNOTEC.ProPricer.Model.Workspace.SynchronizationScope scope = this.OpenAccessibleScope())
			{
				if (IsEditing())
				{
					// Pending edits may have changed an item's Resource, so indexes are updated
					// before searching; without this the hash bucket could miss or misplace the
					// item.
					EditManager.UpdateIndexes(this);
				}
				// Different resources can share a hash code, so each candidate in the bucket is
				// checked against the requested resource.
				int hashCode = HashHelper.GetHashCode( resource);
				foreach (RateCardPeriodBase proposal in this.identityIndex.FindAllByHashCode(hashCode))
				{
					if (proposal.DataBuffer.Resource == resource)
					{
						// found it
						return proposal;
					}
				}
			}

			// Reached when no item matches, including when the collection is empty.
			return null;
		}

		#endregion
		

		/// <summary>
		/// Tells the index how to keep each item's handle on the item itself and how to hash and
		/// compare items through their data buffer's Resource.
		/// </summary>
		private sealed class IdentityIndexController : IBOKeyIndexController<RateCardPeriodBaseDataBuffer, RateCardPeriodBase>
        {
            public static readonly IdentityIndexController Instance = new IdentityIndexController();

            private IdentityIndexController() { }


            public BOKeyIndex<RateCardPeriodBaseDataBuffer, RateCardPeriodBase>.Handle GetHandle(RateCardPeriodBase item)
            {
                return item.identityIndexHandle;
            }

            public void SetHandle(RateCardPeriodBase item, BOKeyIndex<RateCardPeriodBaseDataBuffer, RateCardPeriodBase>.Handle value)
            {
                item.identityIndexHandle = value;
            }

            public RateCardPeriodBaseDataBuffer GetKey(RateCardPeriodBase item)
            {
                return item.DataBuffer;
            }

            public int GetHashCode(RateCardPeriodBaseDataBuffer key)
            {

                // Must agree with Equals below and with the hashing in Find, or lookups would
                // search the wrong bucket.
                return HashHelper.GetHashCode( key.Resource);
            }

            public bool Equals(RateCardPeriodBaseDataBuffer x, RateCardPeriodBaseDataBuffer y)
            {
                return x.Resource == y.Resource;
            }
        }
    }
}
