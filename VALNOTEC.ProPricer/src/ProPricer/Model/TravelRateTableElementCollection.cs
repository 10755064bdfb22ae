/*
 * Keeps a collection of travel rate table elements together with a lookup index keyed by each
 * element's Travel. Each storage hook (initialize, add, remove, clear, dispose) calls the base
 * collection first and then applies the same change to the index. Find uses this index to return
 * the element for a given destination. The nested controller tells the index how to read an
 * element's key and where to store its handle.
 */
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class TravelRateTableElementCollection : Core.EntityModels.BusinessEntity<TravelRateTable, TravelRateTableElementCollection, TravelRateTableElement, TravelRateTableElementData, TravelRateTableElementDataBuffer, Core.BOEditContext<TravelRateTableElementDataBuffer>>.BMCollection
    {
        /// <summary>
        /// Created in CoreInitializeItemStorage, so it is null until item storage has been
        /// initialized.
        /// </summary>
        internal Core.BOKeyIndex<Travel, TravelRateTableElement> destinationIndex;

        private TravelRateTableElementCollection()
        {
        }

        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            // One shared controller instance serves every collection, because it holds no state of
            // its own.
            destinationIndex = new Core.BOKeyIndex<Travel, TravelRateTableElement>(TravelIndexController.Instance);
        }

        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();
            this.destinationIndex.Clear();
        }

        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();
            this.destinationIndex.TrimToZero();
        }

        protected override void CoreAddItem(TravelRateTableElement item)
        {
            base.CoreAddItem(item);
            // The index only sees items that go through these hooks, which keeps it matched to the
            // base storage.
            this.destinationIndex.Add(item);
        }

        protected override void CoreRemoveItem(TravelRateTableElement item)
        {
            base.CoreRemoveItem(item);
            this.destinationIndex.Remove(item);
        }

        /// <summary>
        /// Returns null when destination is null or no element has that exact Travel instance.
        /// </summary>
        public TravelRateTableElement Find(Travel destination)
        {
            if (destination == null)
                return null;
        
            using (Workspace.SynchronizationScope accessibleScope = this.OpenAccessibleScope())
            {
                if (this.IsEditing())
                {
                    // While the collection is being edited, the index may be out of date, so it is
                    // refreshed before the lookup.
                    EditManager.UpdateIndexes(this);
                }
                // FindAll may yield several matches, but only the first one is returned.
                Core.BOKeyIndex<Travel, TravelRateTableElement>.Enumerator enumerator = this.destinationIndex.FindAll(destination).GetEnumerator();
                try
                {
                    if (enumerator.MoveNext())
                        return enumerator.Current;
                }
                finally
                {
                    enumerator.Dispose();
                }
                return null;
            }
        }

        private sealed class TravelIndexController : Model.Core.IBOKeyIndexController<Travel, TravelRateTableElement>
        {
            public static readonly TravelIndexController Instance = new TravelIndexController();

            private TravelIndexController()
            {
            }

            public Core.BOKeyIndex<Travel, TravelRateTableElement>.Handle GetHandle(TravelRateTableElement item)
            {
                // The handle lives on the element itself, in its travelIndexHandle field.
                return item.travelIndexHandle;
            }

            public void SetHandle(TravelRateTableElement item, Core.BOKeyIndex<Travel, TravelRateTableElement>.Handle value)
            {
                item.travelIndexHandle = value;
            }

            public Travel GetKey(TravelRateTableElement item)
            {
                if (item.DataBuffer == null)
                {
                    // An element without a DataBuffer gets a null key, and GetHashCode maps a null
                    // key to 0.
                    return null;
                }
                return item.DataBuffer.Travel;
            }

            public int GetHashCode(Travel key)
            {
                if (key == null)
                {
                    return 0;
                }
                return key.GetHashCode();
            }

            public bool Equals(Travel x, Travel y)
            {
                // Keys match only if they are the same Travel instance, so two separate Travel
                // objects with equal contents never match.
                return object.ReferenceEquals(x, y);
            }
        }
    }
}
