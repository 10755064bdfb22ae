/*
 * Tracks business objects in edit. Items that belong to a collection are grouped in a set per
 * collection, other items go into a singleton set, and each ancestor object keeps a count of edits
 * below it. OnEnterEdit and OnExitEdit must be paired per item. The first item entering a
 * collection calls the collection's OnEnterEdit and the last one leaving calls its OnExitEdit,
 * while an ancestor keeps the ContentEditing flag as long as its count is above zero. The
 * per-collection sets also drive sibling unique key invalidation, new-item counts and index
 * updates.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal sealed class BOEditManager
    {
        private Set<BusinessObject> pendingSingletonEdits;
        private Map<BusinessObjectCollection, Set<BusinessObject>> pendingCollectionEdits;
        private Map<BusinessObject, int> pendingContentEdits;
        /// <summary>
        /// Collections whose sibling invalidation is running; OnUniqueRuleInvalidated checks this
        /// to stop re-entry.
        /// </summary>
        private DequeBuffer<BusinessObjectCollection> pendingUniqueRuleInvalidates = new DequeBuffer<BusinessObjectCollection>(0);

        internal BOEditManager()
        {
            pendingSingletonEdits = new Set<BusinessObject>();
            pendingCollectionEdits = new Map<BusinessObjectCollection, Set<BusinessObject>>();
            pendingContentEdits = new Map<BusinessObject, int>();
        }

        internal void OnEnterEdit(BusinessObject item)
        {
            var itemCollection = item.ParentCollection;
            if (itemCollection != null)
            {
                // The first edited item of a collection creates its set and tells the collection
                // it entered edit; later items only join the set.
                int slot = pendingCollectionEdits.IndexOfKey(itemCollection);
                if (slot >= 0)
                {
                    pendingCollectionEdits.GetAt(slot).Value.Add(item);
                }
                else
                {
                    pendingCollectionEdits.Add(itemCollection, new Set<BusinessObject> { item });
                    itemCollection.OnEnterEdit();
                }
            }
            else
            {
                pendingSingletonEdits.Add(item);
            }

            // Counts this edit on each ancestor up to and including the nearest one that is itself
            // editing. For item under A under B (editing) under C, A and B are incremented and C
            // is not. OnExitEdit stops at the same ancestor, so the counts balance as long as
            // those IsEditing results stay the same.
            for (var parent = item.Parent as BusinessObject; parent != null; parent = parent.Parent as BusinessObject)
            {
                int slot = pendingContentEdits.IndexOfKey(parent);
                if (slot >= 0)
                {
                    pendingContentEdits.SetValueAt(slot, pendingContentEdits.GetAt(slot).Value + 1);
                }
                else
                {
                    pendingContentEdits.Add(parent, 1);
                    parent.SetStateFlags(StateFlags.ContentEditing, true);
                }

                if (parent.IsEditing())
                    break;
            }
        }

        /// <summary>
        /// Expects a prior OnEnterEdit for the same item: the collection and each counted ancestor
        /// must already have entries.
        /// </summary>
        internal void OnExitEdit(BusinessObject item)
        {
            var itemCollection = item.ParentCollection;
            if (itemCollection != null)
            {
                int slot = pendingCollectionEdits.IndexOfKey(itemCollection);
                var pendingItems = pendingCollectionEdits.GetAt(slot).Value;
                pendingItems.Remove(item);
                // The last item leaving ends the collection's edit; otherwise the unique key rules
                // of the first remaining item are invalidated.
                if (pendingItems.Count == 0)
                {
                    pendingCollectionEdits.RemoveAt(slot);
                    itemCollection.OnExitEdit();
                }
                else
                {
                    pendingItems.GetAt(0).ValidationManager.InvalidateUniqueKeyRules();
                }
            }
            else
            {
                pendingSingletonEdits.Remove(item);
            }

            for (var parent = item.Parent as BusinessObject; parent != null; parent = parent.Parent as BusinessObject)
            {
                int slot = pendingContentEdits.IndexOfKey(parent);
                int balance = pendingContentEdits.GetAt(slot).Value;
                // Example: a count of 2 becomes 1 and is stored; a count of 1 reaches 0, so the
                // entry is removed and ContentEditing is cleared.
                if (--balance != 0)
                {
                    pendingContentEdits.SetValueAt(slot, balance);
                }
                else
                {
                    pendingContentEdits.RemoveAt(slot);
                    parent.SetStateFlags(StateFlags.ContentEditing, false);
                }

                if (parent.IsEditing())
                    break;
            }
        }

        /// <summary>
        /// Invalidates the unique key rules of the target's editing siblings. Returns early when
        /// the collection has no pending set, has fewer than two pending items (so no sibling), or
        /// is already on the guard stack.
        /// </summary>
        internal void OnUniqueRuleInvalidated(BusinessObject target)
        {
            var itemCollection = target.ParentCollection;
            if (!pendingCollectionEdits.TryGetValue(itemCollection, out Set<BusinessObject> pendingItems) ||
                pendingItems.Count < 2 || pendingUniqueRuleInvalidates.Contains(itemCollection))
                return;

            // prevent re-entrance - exhaustive validation will be performed at the end of exit edit and the end of batch edit cycles
            pendingUniqueRuleInvalidates.Push(itemCollection);

            // The finally pops the guard even if an invalidation throws, so later calls for this
            // collection are not skipped.
            try
            {
                foreach (BusinessObject item in pendingItems)
                {
                    if (item != target)
                        item.ValidationManager.InvalidateUniqueKeyRules();
                }
            }
            finally
            {
                pendingUniqueRuleInvalidates.Pop();
            }
        }

        /// <summary>
        /// Counts the collection's pending items that are still new; the collection is looked up
        /// directly, so it must have pending edits.
        /// </summary>
        internal int GetAddNewCount(BusinessObjectCollection collection)
        {
            var pendingItems = pendingCollectionEdits[collection];
            int result = 0;
            foreach (var item in pendingItems)
            {
                if (item.IsNew())
                    ++result;
            }

            return result;
        }

        /// <summary>
        /// Does nothing unless the collection is editing; then each of its pending items updates
        /// its indexes.
        /// </summary>
        internal void UpdateIndexes(BusinessObjectCollection collection)
        {
            if (!collection.IsEditing())
                return;

            var pendingItems = pendingCollectionEdits[collection];
            UpdateIndexes(pendingItems);
        }

        /// <summary>
        /// Updates the pending items of every editing collection that is a TCollection.
        /// </summary>
        internal void UpdateIndexes<TCollection>()
            where TCollection : BusinessObjectCollection
        {
            foreach (var pair in pendingCollectionEdits)
            {
                if (pair.Key is TCollection)
                    UpdateIndexes(pair.Value);
            }
        }

        private static void UpdateIndexes(Set<BusinessObject> items)
        {
            foreach (var item in items)
            {
                item.UpdateIndexes();
            }
        }
    }
}
