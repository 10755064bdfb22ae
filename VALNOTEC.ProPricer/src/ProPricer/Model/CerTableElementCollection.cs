/*
 * Holds a table's elements and keeps a secondary index by resource group in step with the base
 * item storage. Each storage hook (initialise, clear, dispose, add, remove) calls the base first
 * and then updates cerIndex. Find looks elements up through that index, first letting the edit
 * manager update indexes while an edit is in progress. The nested controller tells the index where
 * each element keeps its index handle and how to read, hash and compare its key.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.BusinessEntity;
using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a collection of <see cref="CerTableElement"/> instances that have the same parent <see cref="CerTable"/>.
    /// </summary>
    public sealed class CerTableElementCollection
        : BusinessEntity<CerTable, CerTableElementCollection, CerTableElement, CerTableElementData, CerTableElementDataBuffer, BOEditContext<CerTableElementDataBuffer>>.BMCollection
    {
        #region Fields
        /// <summary>
        /// Created in CoreInitializeItemStorage; before that it is null, and Find would fail.
        /// </summary>
        internal BOKeyIndex<ResourceGroup, CerTableElement> cerIndex;
        #endregion

        #region Constructor
        private CerTableElementCollection()
          : base()
        {

        }
        #endregion

        #region Abstract Implementations

        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);

            // The capacity is passed only to the base storage, not to the index.
            cerIndex = new BOKeyIndex<ResourceGroup, CerTableElement>(CerIndexController.Instance);
        }

        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();
            
            this.cerIndex.Clear();
        }

        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();

            // Disposal trims the index to zero, whereas clearing only empties it.
            this.cerIndex.TrimToZero();
        }

        protected override void CoreAddItem(CerTableElement item)
        {
            base.CoreAddItem(item);
            
            this.cerIndex.Add(item);
        }

        protected override void CoreRemoveItem(CerTableElement item)
        {
            base.CoreRemoveItem(item);
            
            this.cerIndex.Remove(item);
        }
        #endregion

        #region Public Members
        #region Find
        public CerTableElement Find(ResourceGroup resourceGroup)
        {
            using (this.OpenAccessibleScope())
            {
                // While the collection is editing, the edit manager updates the indexes before the
                // lookup.
                if (this.IsEditing())
                    this.EditManager.UpdateIndexes(this);

                // Returns the first element found for the key; any further elements with the same
                // resource group are ignored, and null is returned when none match.
                foreach (var item in this.cerIndex.FindAll(resourceGroup))
                    return item;

                return null;
            }
        }
        #endregion
        #endregion

        #region Controllers
        private sealed class CerIndexController
            : IBOKeyIndexController<ResourceGroup, CerTableElement>
        {
            private CerIndexController()
              : base()
            {

            }

            public BOKeyIndex<ResourceGroup, CerTableElement>.Handle GetHandle(CerTableElement item)
            {
                // Each element stores its own index handle, which the index reads and writes
                // through these two methods.
                return item.cerIndexHandle;
            }

            public void SetHandle(CerTableElement item, BOKeyIndex<ResourceGroup, CerTableElement>.Handle value)
            {
                item.cerIndexHandle = value;
            }

            public ResourceGroup GetKey(CerTableElement item)
            {
                // An element without a data buffer is indexed under the default key.
                if (item.DataBuffer == null)
                    return default(ResourceGroup);

                return item.DataBuffer.ResourceGroup;
            }

            public Int32 GetHashCode(ResourceGroup key)
            {
                // A null key hashes to 0 instead of throwing.
                if (key == null)
                    return 0;

                return key.GetHashCode();
            }

            public Boolean Equals(ResourceGroup x, ResourceGroup y)
            {
                // Keys are compared with the ResourceGroup == operator.
                return x == y;
            }

            public static readonly CerTableElementCollection.CerIndexController Instance = new CerTableElementCollection.CerIndexController();
        }
        #endregion
    }
}
