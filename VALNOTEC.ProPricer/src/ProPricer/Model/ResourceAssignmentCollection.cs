/*
 * Holds the resource assignments of one task and keeps a name index in step with the base item
 * storage. Each storage hook (initialize, clear, dispose, add, remove) calls the base version
 * first and then updates the index. Find and FindInternal look items up by the name in their data
 * buffer, ignoring case. The shared NameIndexController tells the index how to read names, compare
 * them, and store each item's index handle.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class ResourceAssignmentCollection : ResourceAssignment<Task, ResourceAssignmentCollection, ResourceAssignment, ResourceAssignmentData, ResourceAssignmentDataBuffer>.BMCollection
    {
        /// <summary>
        /// Maps each assignment's DataBuffer.Name to the assignment, ignoring case; only the
        /// storage overrides below change it.
        /// </summary>
        internal BOKeyIndex<string, ResourceAssignment> nameIndex;

        private ResourceAssignmentCollection()
            : base()
        {
        }

        protected override bool IsReadOnlyCore()
        {
            // Editing is blocked when the proposal has no direct rate table or when the owning
            // task is a summary task.
            return ParentProposal.DirectRateTable == null || Parent.Type == TaskType.Summary;
        }

        /// <summary>
        /// Register a new ResourceAssignment to the collection.
        /// </summary>
        public ResourceAssignment AddNew(IEditClient client, IResourceAssignmentAutoNumbersProvider autoNumbersProvider)
        {
            return AddNewCore(client, autoNumbersProvider);
        }

        internal NameType NameType
        {
            get
            {
                // Read from the task's parent; Find rejects lookups when this type is none.
                return Parent.Parent.ResourceIdTypeInternal;
            }
        }

        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);

            // Built after base storage so the index exists before any CoreAddItem call reaches it.
            this.nameIndex = new BOKeyIndex<string, ResourceAssignment>(NameIndexController.Instance);
        }

        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();

            this.nameIndex.Clear();
        }

        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();

            // Dispose trims the index to zero capacity, while CoreClearItemStorage only empties
            // it.
            this.nameIndex.TrimToZero();
        }

        protected override void CoreAddItem(ResourceAssignment item)
        {
            base.CoreAddItem(item);

            // Adding to the index after base storage keeps the two in step; removal below follows
            // the same order.
            this.nameIndex.Add(item);
        }

        protected override void CoreRemoveItem(ResourceAssignment item)
        {
            base.CoreRemoveItem(item);

            this.nameIndex.Remove(item);
        }

        #region Find Methods ---------------------------------------------------------------

        /// <summary>
        /// Searches for a ResourceAssignment instance by its Name and returns the first occurrence of the item.
        /// </summary>
        /// <param name="name">The search key.</param>
        public ResourceAssignment Find(string name)
        {
            // The scope covers both the NameType check and the lookup.
            using (Workspace.SynchronizationScope synchronizationScope = this.OpenAccessibleScope())
            {
                if (NameType.IsNone())
                {
                    throw new NotSupportedException();
                }

                return this.FindInternal(name);
            }
        }

        internal ResourceAssignment FindInternal(string name)
        {
            // Null, empty or whitespace-only names return null without touching the index.
            if (!TextUtils.IsNullOrWhiteSpace(name))
            {
                // While editing, the indexes are refreshed first so the lookup uses current names.
                if (this.IsEditing())
                {
                    this.EditManager.UpdateIndexes(this);
                }

                // Only the first match is returned, so with duplicate names the others are
                // ignored; "alpha" also finds "ALPHA".
                foreach (ResourceAssignment singleItemInHash in this.nameIndex.FindAll(name))
                {
                    return singleItemInHash;
                }
            }

            return null;
        }

        #endregion

        private sealed class NameIndexController : IBOKeyIndexController<string, ResourceAssignment>
        {
            private NameIndexController()
            {
            }

            public static readonly NameIndexController Instance = new NameIndexController();

            private static IEqualityComparer<string> KeyComparer
            {
                get { return StringComparer.OrdinalIgnoreCase; }
            }

            public BOKeyIndex<string, ResourceAssignment>.Handle GetHandle(ResourceAssignment item)
            {
                // The handle lives on the item itself, which lets the index locate that item's
                // entry when removing it.
                return item.nameIndexHandle;
            }

            public void SetHandle(ResourceAssignment item, BOKeyIndex<string, ResourceAssignment>.Handle value)
            {
                item.nameIndexHandle = value;
            }

            public string GetKey(ResourceAssignment item)
            {
                // An item with no data buffer is indexed under a null key, which hashes to 0.
                return item.DataBuffer == null ? null : item.DataBuffer.Name;
            }

            public int GetHashCode(string key)
            {
                return key == null ? 0 : KeyComparer.GetHashCode(key);
            }

            public bool Equals(string x, string y)
            {
                return KeyComparer.Equals(x, y);
            }
        }
    }
}
