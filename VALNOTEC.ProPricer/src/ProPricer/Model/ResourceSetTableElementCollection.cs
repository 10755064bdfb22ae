/*
 * Holds the elements of a resource set table and keeps an index from each element's resource set
 * to that element alongside the item storage. Every storage hook (initialize, clear, dispose, add,
 * remove) first calls the base and then mirrors the change into the index. The nested controller
 * tells the index how to key an element and where to keep that element's handle. Find answers
 * lookups from the index, updating the indexes first while an edit is in progress.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.General;

    /// <summary>
    /// Represents a collection managed by the <see cref="ResourceSetTable.Elements"/> property.
    /// </summary>
    public sealed class ResourceSetTableElementCollection : BusinessEntity<ResourceSetTable, ResourceSetTableElementCollection, ResourceSetTableElement, ResourceSetTableElementData, ResourceSetTableElementDataBuffer, BOEditContext<ResourceSetTableElementDataBuffer>>.BMCollection
    {
        /// <summary>
        /// Created together with the item storage; keys are compared by reference through
        /// ResourceSetIndexController.
        /// </summary>
        internal BOKeyIndex<ResourceSet, ResourceSetTableElement> resourceSetIndex;


        // Constructs the object.
        private ResourceSetTableElementCollection()
        {
        }


        // Called when allocating the item storage. 
        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            // The index is rebuilt empty whenever storage is allocated, using the singleton
            // controller.
            this.resourceSetIndex = new BOKeyIndex<ResourceSet, ResourceSetTableElement>(ResourceSetIndexController.Instance);
        }


        // Called when clearing the item storage.
        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();
            this.resourceSetIndex.Clear();
        }


        // Called when disposing the item storage.
        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();
            // Disposal trims the index to zero, whereas clearing the storage only clears it.
            this.resourceSetIndex.TrimToZero();
        }


        // Called when adding an item to the storage.
        protected override void CoreAddItem(ResourceSetTableElement item)
        {
            base.CoreAddItem(item);
            this.resourceSetIndex.Add(item);
        }


        // Called when removing an item from the storage.
        protected override void CoreRemoveItem(ResourceSetTableElement item)
        {
            base.CoreRemoveItem(item);
            this.resourceSetIndex.Remove(item);
        }


        private sealed class ResourceSetIndexController : IBOKeyIndexController<ResourceSet, ResourceSetTableElement>
        {
            // The singleton instance.
            public static readonly ResourceSetIndexController Instance = new ResourceSetIndexController();


            private ResourceSetIndexController()
            {
            }


            public BOKeyIndex<ResourceSet, ResourceSetTableElement>.Handle GetHandle(ResourceSetTableElement item)
            {
                return item.resourceSetIndexHandle;
            }


            public void SetHandle(ResourceSetTableElement item, BOKeyIndex<ResourceSet, ResourceSetTableElement>.Handle value)
            {
                item.resourceSetIndexHandle = value;
            }


            public ResourceSet GetKey(ResourceSetTableElement item)
            {
                // Elements without a data buffer or without a resource set are both keyed under
                // null, which GetHashCode maps to 0.
                return item.DataBuffer == null ? null : item.DataBuffer.ResourceSet;
            }


            public int GetHashCode(ResourceSet key)
            {
                return key == null? 0 : key.GetHashCode();
            }


            public bool Equals(ResourceSet x, ResourceSet y)
            {
                // Identity comparison, matching the comparison used by MasterDataEquals on the
                // element.
                return ReferenceEquals(x, y);
            }
        }


        /// <summary>
        /// Returns the unique element that belongs to the specified <paramref name="resourceSet"/>.
        /// </summary>
        public ResourceSetTableElement Find(ResourceSet resourceSet)
        {
            using (OpenAccessibleScope())
            {
                // While editing, pending resource set changes may not be in the index yet, so it
                // is updated before the lookup.
                if (IsEditing())
                {
                    EditManager.UpdateIndexes(this);
                }

                BOKeyIndex<ResourceSet, ResourceSetTableElement>.Enumerator en = this.resourceSetIndex.FindAll(resourceSet).GetEnumerator();
                try
                {
                    // Only the first match is returned. When duplicates exist, which the
                    // unique-key rule flags, the element returned follows the index order.
                    while (en.MoveNext())
                    {
                        return en.Current;
                    }
                }
                finally
                {
                    ((System.IDisposable)(en)).Dispose();
                }

                return null;
            }
        }
    }
}
