/*
 * Base classes for a parent-owned collection of business objects, kept as one buffer of items with
 * every visible item before every hidden one, and each item's index field matching its position.
 * Adding, removing, hiding and showing an item swap items between the visible and hidden regions
 * so that the split holds. Every change to storage bumps an enumeration stamp, so enumerators
 * opened earlier fail validation. Change notices go to the parent collection unless a bulk state
 * such as loading or refreshing is active. Delete, undelete and dispose calls from items come back
 * through ItemDeleted, ItemUndeleted and ItemDisposed.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace VALNOTEC.ProPricer.Model.General
{
    public abstract class BusinessObjectCollection : CoreCollection, IBusinessObjectCollection, ICoreEnumerable<BusinessObject>
    {
        /// <summary>
        /// Counter that enumerators capture when they start and compare later; any difference means
        /// storage changed under them.
        /// </summary>
        protected int enumerationStamp;

        #region Construction

        private protected BusinessObjectCollection()
        {
        }

        #endregion

        protected override void OnDispose()
        {
            // Each item is disposed and then detached before the storage itself is released, so
            // items still see the collection while they dispose.
            foreach (BusinessObject item in GetInternalIterator())
            {
                item.Dispose();
                CoreDetachItem(item);
            }

            DisposeItemStorage();

            base.OnDispose();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BusinessObjectCollection IBusinessObjectCollection.Component => this;

        #region Edit mode

        public abstract bool IsParentContent();

        public bool IsEditing()
            => StateIs(StateFlags.Editing);

        internal void OnEnterEdit()
            => SetStateFlags(StateFlags.Editing, true);

        /// <summary>
        /// The flag is cleared before ManageContent runs, so that code already sees the collection
        /// as out of edit mode.
        /// </summary>
        internal void OnExitEdit()
        {
            SetStateFlags(StateFlags.Editing, false);

            ManageContent();
        }

        #endregion

        #region Permissions

        public bool IsReadOnly()
            => IsReadOnlyCore();

        /// <summary>
        /// An add needs both the subclass's addable rule and a writable collection; a read-only
        /// collection is never addable.
        /// </summary>
        public bool IsAddable()
            => IsAddableCore() && !IsReadOnlyCore();

        protected virtual bool IsReadOnlyCore()
            => false;

        protected virtual bool IsAddableCore()
            => true;

        internal virtual void EnsureCanModify()
        {
            EnsureIsAccessible();

            EnsureStateCondition(!IsReadOnlyCore());
        }

        /// <summary>
        /// The checks run in a fixed order: accessibility and read-only state first, then the
        /// addable rule, then the permission demand, which receives the caller's state.
        /// </summary>
        internal virtual void EnsureCanAdd(object state)
        {
            EnsureCanModify();
            EnsureStateCondition(IsAddableCore());
            DemandAddPermission(state);
        }

        protected virtual void DemandAddPermission(object state)
            => DemandModifyPermission(PermissionSet.Add);

        internal virtual void EnsureCanDeleteItem()
            => EnsureCanModify();

        #endregion

        #region Enumeration        

        protected void InvalidateEnumerators()
            => enumerationStamp++;

        internal Iterator<CoreEnumerator<BusinessObject>, BusinessObject> GetInternalIterator()
            => CoreEnumerable.GetUnsafeIterator(this);

		#endregion

		#region ICoreEnumerable implementation

		Workspace.SynchronizationScope ICoreEnumerable.OpenSynchronizationScope()
            => this.OpenSynchronizationScope();

        void ICoreEnumerable.EnsureIsAccessible()
            => EnsureIsAccessible();

        /// <summary>
        /// The captured stamp is checked later by ValidateEnumerator; the data argument is left
        /// unchanged.
        /// </summary>
        void ICoreEnumerable.InitializeEnumerator(ref int dataStamp, ref object data)
            => dataStamp = enumerationStamp;

        bool ICoreEnumerable.ValidateEnumerator(int dataStamp, object data)
            => dataStamp == enumerationStamp;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int ICoreEnumerable.CoreCount => CoreCount;

        BusinessObject ICoreEnumerable<BusinessObject>.CoreGetAt(int position)
            => CoreGetAt(position);

        #endregion

        #region Item storage
        internal BusinessObject CoreGetAt(int index)
            => BusinessObjectCollection_CoreGetAt(index);

        protected abstract BusinessObject BusinessObjectCollection_CoreGetAt(int index);

        /// <summary>
        /// Returns false and leaves the stamp alone when storage is already empty, so callers can
        /// skip raising a change notice.
        /// </summary>
        protected bool ClearItemStorage()
        {
            if (CoreCount == 0)
                return false;

            CoreClearItemStorage();
            InvalidateEnumerators();
            return true;
        }

        protected abstract void CoreClearItemStorage();

        private void DisposeItemStorage()
        {
            // Emptiness is read before disposal, since afterwards the count is no longer the old
            // one; enumerators are only invalidated when items were actually dropped.
            bool isNotEmpty = CoreCount != 0;

            CoreDisposeItemStorage();
            SetStateFlags(StateFlags.Loaded, false);

            if (isNotEmpty)
                InvalidateEnumerators();
        }

        protected abstract void CoreDisposeItemStorage();

        #endregion

        #region Content

        internal abstract void ItemDeleted(BusinessObject item);

        internal abstract void ItemUndeleted(BusinessObject item);

        internal abstract void ItemDisposed(BusinessObject item);

        /// <summary>
        /// The Deleting flag makes RemoveItem skip storage changes, so if deleting or disposing an
        /// item calls back into ItemDeleted or ItemDisposed, positions stay put during the loop;
        /// storage is then emptied at once by ClearItemStorage. Items are handled from the last
        /// position to the first.
        /// </summary>
        protected bool CoreDeleteContent(IUndoContext undoContext)
        {
            if (CoreCount == 0)
                return false;

            SetStateFlags(StateFlags.Deleting, true);
            for (int i = CoreCount - 1; i >= 0; i--)
                CoreDeleteItem(CoreGetAt(i), undoContext);

            SetStateFlags(StateFlags.Deleting, false);
            ClearItemStorage();

            return true;
        }

        /// <summary>
        /// With an undo context the item is deleted in an undoable way; without one it is simply
        /// disposed. Either way it is detached afterwards.
        /// </summary>
        protected void CoreDeleteItem(BusinessObject item, IUndoContext undoContext)
        {
            if (undoContext != null)
                item.DeleteContent(undoContext);
            else
                item.Dispose();

            CoreDetachItem(item);
        }

        protected void CoreDetachItem(BusinessObject item)
        {
            item.SetStateFlags(StateFlags.Attached, false);
            item.OnDetached();
        }

        public int PendingNewItemCount
        {
            get
            {
                using (Workspace.SynchronizationScope scope = OpenAccessibleScope())
                    return GetPendingNewItemCount();
            }
        }

        /// <summary>
        /// Items added but not yet committed only exist during edit mode, so outside it the count
        /// is zero.
        /// </summary>
        internal int GetPendingNewItemCount()
        {
            if (!IsEditing())
                return 0;

            return EditManager.GetAddNewCount(this);
        }

        public int PermanentItemCount
        {
            get
            {
                using (Workspace.SynchronizationScope scope = OpenAccessibleScope())
                    return GetPermanentItemCount();
            }
        }

        /// <summary>
        /// Example: 5 stored items with 2 still pending from an add-new give 3 permanent items.
        /// </summary>
        internal int GetPermanentItemCount()
            => CoreCount - GetPendingNewItemCount();

        /// <summary>
        /// A Reset notice is raised only when content was actually deleted; deleting an empty
        /// collection raises nothing.
        /// </summary>
        internal sealed override void DeleteContent(IUndoContext undoContext)
        {
            if (CoreDeleteContent(undoContext))
                ContentChanged(new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.Reset, null));
        }

        /// <summary>
        /// Bulk operations would otherwise flood the parent with one notice per item.
        /// </summary>
        protected virtual bool SuppressChildCollectionChanged(CoreCollectionChangedEventArgs e)
            => StateIsAnyOf(StateFlags.Initializing | StateFlags.Disposing | StateFlags.Loading | StateFlags.Unloading | StateFlags.Refreshing);

        #region Notifications

        protected override void OnChanged(CoreCollectionChangedEventArgs e)
        {
            // The parent hears of the change first, before the base class handles it.
            if (!SuppressChildCollectionChanged(e))
                Parent.ChildCollectionChanged(this, e);

            base.OnChanged(e);
        }

        internal void ContentEdited(BOCollectionEditEventArgs e)
            => OnEdited(e);

        protected virtual void OnEdited(BOCollectionEditEventArgs e)
        => Parent.ChildCollectionEdited(this, e);

        internal void OnAlgorithmChanged(BusinessObject sender, AlgorithmChangedContext context)
        {
            foreach (BusinessObject item in GetInternalIterator())
                item.OnAlgorithmChanged(sender, context);
        }

		internal void ItemChanged(BusinessObject item)
			=> ContentChanged(new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.ItemChanged, item));
        #endregion

        #endregion
    }

    /// <summary>
    /// Typed storage: positions [0, Count - hiddenCount) hold visible items, [Count - hiddenCount,
    /// Count) hold hidden ones, and each item's index field equals its position.
    /// </summary>
    public abstract class BusinessObjectCollection<TObject> : BusinessObjectCollection, IBusinessObjectCollection<TObject>, ICoreEnumerable<TObject>
        where TObject : BusinessObject
    {
        internal DequeBuffer<TObject> items;
        internal int hiddenCount;

        #region Construction

        private protected BusinessObjectCollection()
        {
        }

        #endregion

        #region Type customization

        protected abstract TObject CreateItem();

        /// <summary>
        /// When true, a visible item that already carries an index is inserted back at that index
        /// and removals shift later items instead of swapping.
        /// </summary>
        protected virtual bool KeepItemOrder()
			=> false;

		#endregion

		#region Enumeration

		public IEnumerable<TObject> Items(bool unrestricted = false, bool includeHidden = false)
		{
			// The enumerator gets hiddenCount, the size of the hidden tail, or 0 when
			// includeHidden is set; unrestricted skips the per-item IsUserAccessible check.
			using (var enumerator = CoreEnumerable.GetSafeEnumerator<TObject>(this, includeHidden ? 0 : this.hiddenCount))
				while (enumerator.MoveNext())
				{
					if (unrestricted || enumerator.Current.IsUserAccessible())
						yield return enumerator.Current;
				}
		}

		internal new Iterator<CoreEnumerator<TObject>, TObject> GetInternalIterator()
            => CoreEnumerable.GetUnsafeIterator<TObject>(this);
        #endregion

        #region ICoreEnumerable<TObject> implementation

        TObject ICoreEnumerable<TObject>.CoreGetAt(int position)
            => CoreGetAt(position);

        #endregion

        #region Item storage

        internal sealed override int HiddenCount => hiddenCount;

        internal sealed override int CoreCount => items.Count;

        /// <summary>
        /// Replaces the buffer and resets the hidden count; storage must be set up here before any
        /// count or item access.
        /// </summary>
        protected virtual void CoreInitializeItemStorage(int capacity)
        {
            this.items = new DequeBuffer<TObject>(capacity);
            this.hiddenCount = 0;
        }

        protected virtual void CoreEnsureMinItemStorageCapacity(int capacity)
            => items.EnsureCapacity(capacity);

        protected override void CoreClearItemStorage()
        {
            items.Clear();
            this.hiddenCount = 0;
        }

        protected override void CoreDisposeItemStorage()
        {
            items.TrimToZero();
            this.hiddenCount = 0;
        }

        /// <summary>
        /// Items that are not viewable always join the hidden tail. Example for the swap branch:
        /// with [A,B,H1,H2] and hiddenCount 2, a new visible V is appended at 4, then swapped with
        /// the first hidden item at 4 - 2 = 2, giving [A,B,V,H2,H1]; hidden order is not kept.
        /// </summary>
        protected virtual void CoreAddItem(TObject item)
        {
            bool isHidden = !item.IsViewable();

            if (isHidden)
            {
                item.index = items.Count;
                items.AddToBack(item);
                this.hiddenCount++;
            }
            else if (item.index < 0 || !KeepItemOrder())
            {
                item.index = items.Count;
                items.AddToBack(item);

                if (this.hiddenCount != 0)
                {
                    int visibleItemIndex = item.index - hiddenCount;
                    TObject visibleItem = items[visibleItemIndex];

                    items[visibleItemIndex] = item;
                    items[item.index] = visibleItem;

                    visibleItem.index = item.index;
                    item.index = visibleItemIndex;
                }
            }
            else
            {
                // An item removed earlier keeps its old index, since CoreRemoveItem does not reset
                // it, so an undeleted item returns to its former position here; each later item's
                // index moves up by one.
                items.Insert(item.index, item);
                for (int i = item.index + 1; i < items.Count; i++)
                    items[i].index++;
            }

            // The Hidden flag is set after placement in every branch, so it matches the region the
            // item ended in.
            item.SetStateFlags(StateFlags.Hidden, isHidden);
        }

        protected virtual void CoreRemoveItem(TObject item)
        {
            TObject backItem;

            // A hidden item's gap is filled by the back item, which is also hidden because the
            // hidden region is the tail.
            if (item.IsHidden())
            {
                backItem = items.RemoveFromBack();

                if (!ReferenceEquals(backItem, item))
                {
                    items[item.index] = backItem;
                    backItem.index = item.index;
                }

                this.hiddenCount--;
            }
            else if (KeepItemOrder())
            {
                items.RemoveAt(item.index);
                for (int i = item.index; i < items.Count; i++)
                    items[i].index--;
            }
            else
            {
                // For a visible item, the back item fills the gap. If it is hidden, the last
                // visible item moves into the gap and the hidden back item takes that item's slot,
                // which after removal is the first hidden position.
                backItem = items.RemoveFromBack();

                if (!ReferenceEquals(backItem, item))
                {
                    // Example: [A,B,C,H1,H2], hiddenCount 2, remove A: H2 is taken from position
                    // 4, 4 - 2 = 2 is C's slot, so C moves to 0 and H2 to 2, giving [C,B,H2,H1].
                    int backItemIndex = backItem.index - hiddenCount;

                    // The first test means there are no hidden items; the second means the removed
                    // item was the last visible one, so its slot becomes the first hidden one.
                    // Either way a single move is enough.
                    if (backItemIndex == backItem.index ||
                        backItemIndex == item.index)
                    {
                        items[item.index] = backItem;
                        backItem.index = item.index;
                        return;
                    }

                    TObject visibleItem = items[backItemIndex];

                    items[backItemIndex] = backItem;
                    items[item.index] = visibleItem;

                    visibleItem.index = item.index;
                    backItem.index = backItemIndex;
                }
            }
        }

        /// <summary>
        /// Returns false and moves nothing when the item's visible state already agrees with
        /// IsViewable.
        /// </summary>
        internal bool UpdateVisibleState(TObject item)
        {
            if (item.IsVisible() == item.IsViewable())
                return false;

            InvertVisibleState(item);
            return true;
        }

        /// <summary>
        /// A visible item swaps with the last visible slot and the hidden count grows, so it
        /// becomes the first hidden item; a hidden item swaps with the first hidden slot and the
        /// count shrinks, so it becomes the last visible one. Example: [A,B,C,H1], hiddenCount 1,
        /// hiding A swaps it with C at 4 - 1 - 1 = 2, giving [C,B,A,H1] and hiddenCount 2.
        /// </summary>
        private void InvertVisibleState(TObject item)
        {
            bool isVisible = !item.IsHidden();

            if (isVisible)
            {
                int visibleIndex = items.Count - hiddenCount - 1;

                if (item.index != visibleIndex)
                {
                    TObject visibleItem = items[visibleIndex];

                    items[visibleIndex] = item;
                    items[item.index] = visibleItem;

                    visibleItem.index = item.index;
                    item.index = visibleIndex;
                }

                this.hiddenCount++;
            }
            else
            {
                int hiddenIndex = items.Count - hiddenCount;

                if (item.index != hiddenIndex)
                {
                    TObject hiddenItem = items[hiddenIndex];

                    items[hiddenIndex] = item;
                    items[item.index] = hiddenItem;

                    hiddenItem.index = item.index;
                    item.index = hiddenIndex;
                }

                this.hiddenCount--;
            }

            // The new Hidden value is the old visible state, since the item has just switched
            // regions.
            item.SetStateFlags(StateFlags.Hidden, isVisible);
            item.OnVisibleStateChanged();

            RaiseVisibleStateChanged(item, isVisible);
        }

        protected bool UpdateVisibleState()
        {
            if (items.Count == 0)
                return false;

            if (items.Count == 1)
                return UpdateVisibleState(items[0]);

            // Mismatched items are collected first because each inversion swaps positions in the
            // buffer being scanned.
            DequeBuffer<TObject> queue = new DequeBuffer<TObject>(0);

            foreach (var item in items)
            {
                if (item.IsVisible() != item.IsViewable())
                    queue.Add(item);
            }

            if (queue.Count == 0)
                return false;

            foreach (var item in queue)
                InvertVisibleState(item);

            return true;
        }

        /// <summary>
        /// Change notices for hidden items are not raised; notices without an item, such as a
        /// reset, are still raised.
        /// </summary>
        protected override bool SuppressRaiseOnChanged(CoreCollectionChangedEventArgs e)
        {
            TObject item = (TObject)e.Item;
            return item != null && item.IsHidden();
        }

        #endregion

        /// <summary>
        /// Membership is decided by the item's parent reference, not by scanning storage.
        /// </summary>
        public bool Contains(TObject item)
            => item != null && ((BusinessObject)item).ParentCollection == this;

        #region Item access

        internal new TObject CoreGetAt(int index)
            => items[index];

        protected sealed override BusinessObject BusinessObjectCollection_CoreGetAt(int index)
            => CoreGetAt(index);

        internal TObject this[int index]
        {
            get
            {
                using (Workspace.SynchronizationScope scope = OpenAccessibleScope())
                    return CoreGetAt(index);
            }
        }

        public TObject AddNew(IEditClient client = null)
            => AddNewCore(client, null);

        /// <summary>
        /// If initialization or adding throws, the new item is disposed before the exception is
        /// rethrown, so a half-built item never stays alive.
        /// </summary>
        internal TObject AddNewCore(IEditClient client, object state)
        {
            using (EditClient.CurrentScope.Open(client))
            using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
            {
                EnsureCanAdd(state);

                TObject item = CreateItem();
                try
                {
                    item.InitializeNew(state);
                    AddItem(item);
                }
                catch
                {
                    item.Dispose();
                    throw;
                }

                return item;
            }
        }

        protected void AddItem(TObject item)
        {
            CoreAddItem(item);
            item.SetStateFlags(StateFlags.Attached, true);
            item.OnAttached();

            // During a refresh, items are placed without invalidating enumerators or raising
            // ItemAdded notices.
            if (!StateIs(StateFlags.Refreshing))
            {
                InvalidateEnumerators();
                OnItemAdded(item);
            }
        }

        protected void RemoveItem(TObject item)
        {
            // Detached items are ignored, and during dispose, delete or refresh storage is left as
            // is, since those paths empty or rebuild it themselves.
            if (item.StateIs(StateFlags.Attached) &&
                !StateIsAnyOf(StateFlags.Disposing | StateFlags.Deleting | StateFlags.Refreshing))
            {
                CoreRemoveItem(item);
                CoreDetachItem(item);

                // While unloading, the item is removed quietly, with no stamp change and no
                // ItemRemoved notice.
                if (!StateIs(StateFlags.Unloading))
                {
                    InvalidateEnumerators();
                    OnItemRemoved(item);
                }
            }
        }

        protected virtual void OnItemAdded(TObject item)
            => ContentChanged(new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.ItemAdded, item));

        protected virtual void OnItemRemoved(TObject item)
            => ContentChanged(new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.ItemRemoved, item));

        #endregion

        internal void OnCurrentUserAllowedTagsChanging(CurrentUserAllowedTagsChangeContext context)
        {
            // Goes straight over the buffer, so hidden items are included and no enumerator stamp
            // is checked.
            foreach (TObject item in this.items)
                item.OnCurrentUserAllowedTagsChanging(context);
        }

        internal sealed override void ItemDisposed(BusinessObject item)
        {
            // Once the collection itself is disposed, storage is already released and nothing is
            // removed.
            if (StateIs(StateFlags.Disposed))
                return;

            RemoveItem((TObject)item);
        }

        internal sealed override void ItemDeleted(BusinessObject item)
            => RemoveItem((TObject)item);

        internal sealed override void ItemUndeleted(BusinessObject item)
            => AddItem((TObject)item);

        #region Reordering support

        /// <summary>
        /// Captures the order at construction time, so it must be created before the items are
        /// reordered; Execute writes that earlier order back.
        /// </summary>
        private sealed class UndoReorderCommand : UndoCommand<BusinessObjectCollection<TObject>>
        {
            TObject[] reorderInfo;

            public UndoReorderCommand(BusinessObjectCollection<TObject> target)
                : base(target)
            {
                this.reorderInfo = target.items.ToArray();
            }

            public override void Execute() => target.ReorderItems(reorderInfo);
        }

        /// <summary>
        /// Fixed-order items keep their index and all others take the index the provider gives. A
        /// second item aiming at a taken slot throws InvalidOperationException. Since the array is
        /// as long as the count, valid indices fill every slot once. Example: [A,B,C] with A→2,
        /// B→0, C→1 gives [B,C,A].
        /// </summary>
        protected TObject[] GetReorderInfo(Func<TObject, int> provider)
        {
            TObject[] reorderInfo = null;

            if (this.items.Count != 0)
            {
                TObject[] items = new TObject[this.items.Count];

                for (int i = 0; i < this.items.Count; i++)
                {
                    TObject item = this.items[i];
                    int index = IsFixedOrder(item) ? item.index : provider(item);

                    if (items[index] != null)
                        throw new InvalidOperationException();

                    items[index] = item;

                    // The result stays null unless at least one item changes position, so callers
                    // can tell that no reorder is needed.
                    if (item.index != index)
                        reorderInfo = items;
                }
            }

            return reorderInfo;
        }

        protected virtual bool IsFixedOrder(TObject item)
			=> false;

        /// <summary>
        /// Every item's position and index field are rewritten from the array, and one Refresh
        /// notice is raised for the whole change.
        /// </summary>
        internal void ReorderItems(TObject[] reorderInfo)
        {
            for (int i = 0; i < reorderInfo.Length; i++)
            {
                TObject item = reorderInfo[i];
                item.index = i;
                this.items[i] = item;
            }

            ContentChanged(CoreCollectionChangedEventArgs.Refresh);
        }

        protected UndoCommand GetUndoReorderCommand()
			=> new UndoReorderCommand(this);
		
		#endregion
	}
}
