using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a collection of travel rate overrides.
    /// </summary>
    public sealed class TravelRateOverrideCollection : RateOverride<TravelRateOverrideCollection, TravelRateOverride, Data.Core.DTO.TravelRateOverrideData, TravelRateOverrideDataBuffer, BOEditContext<TravelRateOverrideDataBuffer>>.BMCollection, IMapper<TravelRateOverride, Travel>
    {
        /// <summary>
        /// A secondary index by travel item that must stay in step with the base storage; each
        /// Core*ItemStorage override below updates it after the base call.
        /// </summary>
        private KeyedSetBuffer<Travel, TravelRateOverride> travelIndex;

        private TravelRateOverrideCollection()
        { }

        /// <summary>
        /// Gets the table associated with these travel rate overrides.
        /// </summary>
        public TravelRateTable Table
        {
            // May be null, in which case IsAddableCore blocks adding.
            get { return Parent.TravelRateTable; }
        }

        /// <summary>
        /// Returns a value indicating whether the collection can be appended with a new item.
        /// </summary>
        protected override bool IsAddableCore()
        {
            // Adding requires a table, because a new override is tied to one of the table's
            // elements.
            return Table != null;
        }

        /// <summary>
        /// Creates a new rate override for the element specified and adds it to the collection.
        /// </summary>
        public TravelRateOverride AddNew(Model.General.IEditClient client, TravelRateTableElement element)
        {
            return AddNewCore(client, element);
        }

        internal TravelRateTableElement GetTableElement(Travel travel)
        {
            // Returns whatever Find gives when the travel item has no element in the table;
            // CreateOverride passes that straight to AddNew.
            return Table.Elements.Find(travel);
        }

        /// <summary>
        /// Supplies the key for travelIndex, so the index is keyed by each override's Travel.
        /// </summary>
        Travel IMapper<TravelRateOverride, Travel>.Map(TravelRateOverride source)
        {
            return source.Travel;
        }

        /// <summary>
        /// Initializes the dynamic overrides buffer to a specified capacity.
        /// </summary>
        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);

            // The index is rebuilt with the same capacity each time storage is initialized; `this`
            // serves as the key mapper.
            travelIndex = new KeyedSetBuffer<Travel, TravelRateOverride>(capacity, this);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();

            travelIndex.Clear();
        }

        /// <summary>
        /// Releases resources owned by the collection.
        /// </summary>
        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();

            // The index is dropped after disposal, so later lookups through FindInternal would
            // fail.
            travelIndex = null;
        }

        /// <summary>
        /// Performs additional custom processes when adding to the collection.
        /// </summary>
        protected override void CoreAddItem(TravelRateOverride item)
        {
            base.CoreAddItem(item);

            travelIndex.Add(item);
        }

        /// <summary>
        /// Performs additional custom processes when removing an item from the collection.
        /// </summary>
        protected override void CoreRemoveItem(TravelRateOverride item)
        {
            base.CoreRemoveItem(item);

            // Removal is by the item's Travel key, which assumes Travel is unchanged while the
            // item is in the collection.
            travelIndex.Remove(item.Travel);
        }

        /// <summary>
        /// Attempts to retrieve the rate override for the specified travel.
        /// </summary>
        public TravelRateOverride Find(Travel travel)
        {
            // The public lookup runs inside an accessibility scope; internal callers that already
            // hold one use FindInternal.
            using (Workspace.SynchronizationScope scope = OpenAccessibleScope())
            {
                return FindInternal(travel);
            }
        }

        internal TravelRateOverride FindInternal(Travel travel)
        {
            // Yields the default value, presumably null, when the travel item has no override.
            return travelIndex.Find(travel).GetValueOrDefault();
        }

        /// <summary>
        /// Performs additional custom processes for copying the current instance into the target collection.
        /// </summary>
        protected override void CopyToCore(TravelRateOverrideCollection target)
        {
            // The copy replaces the target's contents instead of merging with them.
            target.DeleteAll();

            foreach (TravelRateOverride overrideItem in this.ItemsToCopy())
            {
                Travel travel = overrideItem.Travel;

                // When the two parents use different libraries, travel items are matched by name.
                // Value() is expected to throw when the target library has no travel item with
                // that name, which aborts the copy.
                if (Parent.Library != target.Parent.Library)
                {
                    travel = target.Parent.Library.Travels.Find(travel.Name).Value();
                }

                TravelRateOverride targetOverride = target.CreateOverride(travel);

                // Each override is committed on its own; when one fails, its edit is cancelled and
                // the error is rethrown, but overrides already copied stay.
                try
                {
                    overrideItem.CopyTo(targetOverride);
                    targetOverride.EndEdit(null);
                }
                catch
                {
                    targetOverride.CancelEdit(null);

                    throw;
                }
            }
        }

        private TravelRateOverride CreateOverride(Travel travel)
        {
            TravelRateTableElement tableElement = GetTableElement(travel);

            // A null edit client is passed, so the override is created without a client.
            return AddNew(null, tableElement);
        }
    }
}
