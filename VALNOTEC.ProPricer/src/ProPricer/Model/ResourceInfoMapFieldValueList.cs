/*
 * Presents the values a map field can take: for the Resource field, labor categories (only when
 * rate cards are supported) followed by rate table elements; for any other field, its definition's
 * value list. Values still new in their source are tracked in newItems and left out of both Count
 * and enumeration, so the list shows only saved values. ProcessChange takes a source collection's
 * change event, updates newItems, and returns whether the event, possibly rewritten, should be
 * passed on through RaiseChanged. Resolve turns stored value rows back into live values from the
 * matching source.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents the list of values of a resource info map field.
    /// </summary>
    public sealed class ResourceInfoMapFieldValueList : ICoreObservableCollection, IReadOnlyCollection<IResourceInfoValue>, IEnumerable<IResourceInfoValue>, IEnumerable
    {
        /// <summary>
        /// Values still new in their source are hidden from this list until they are saved, and
        /// then reported as added.
        /// </summary>
        private SetBuffer<IResourceInfoValue> newItems = new SetBuffer<IResourceInfoValue>();

        internal ResourceInfoMapFieldValueList(ResourceInfoMapField parent)
        {
            Parent = parent;
        }

        internal void Dispose()
        {
            // Only the subscribers are dropped; no values or buffers are released here.
            Changed = null;
        }

        public ResourceInfoMapField Parent { get; }

        public ResourceInfoMap ParentMap => Parent.Parent;

        public Proposal ParentProposal => ParentMap.Parent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IResourceRateTableElementCollection<IResourceRateTableElement> RateTableElements => ParentMap.RateTableElements;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LaborCategoryCollection LaborCategories
        {
            get
            {
                // Labor categories contribute values only when the data model supports rate cards.
                if (DataModel.SupportsRateCard)
                {
                    return ParentProposal.LaborCategories;
                }
                return null;
            }
        }

        public int Count
        {
            get
            {
                int itemCount;
                if (Parent.IsResource())
                {
                    // A missing rate table or unsupported rate cards each count as zero.
                    itemCount = (RateTableElements?.Count ?? 0) + (LaborCategories?.Count ?? 0);
                }
                else
                {
                    itemCount = Parent.Field.ValueList.Count;
                }
                // Subtracts the hidden new values, e.g. 5 rate elements plus 3 labor categories
                // with 1 new gives 7.
                return itemCount - newItems.Count;
            }
        }

        public IEnumerator<IResourceInfoValue> GetEnumerator()
        {
            return GetItems().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IEnumerable<IResourceInfoValue> GetItems()
        {
            // The filter is deferred, so newItems is checked against its contents at the time of
            // enumeration, not when GetItems is called.
            return GetItemsCore().Where((IResourceInfoValue item) => !newItems.Contains(item));
        }

        private IEnumerable<IResourceInfoValue> GetItemsCore()
        {
            if (Parent.IsResource())
            {
                // Either source may be missing after AsResouceInfoValue; labor categories come
                // before rate table elements in the combined sequence.
                IEnumerable<IResourceInfoValue> first = LaborCategories.AsResouceInfoValue()?.ItemsCore();
                IEnumerable<IResourceInfoValue> second = RateTableElements.AsResouceInfoValue()?.ItemsCore();
                if (first == null)
                {
                    return second ?? Enumerable.Empty<IResourceInfoValue>();
                }
                if (second == null)
                {
                    return first;
                }
                return first.Concat(second);
            }
            return Parent.Field.ValueList.AsResouceInfoValue().ItemsCore();
        }

        public event CoreCollectionChangedEventHandler Changed;

        internal void RaiseReset()
        {
            RaiseChanged(CoreCollectionChangedEventArgs.Reset);
        }

        internal void RaiseChanged(CoreCollectionChangedEventArgs e)
        {
            // Once Dispose has cleared the handlers, nothing is raised.
            Changed?.SafeInvoke(this, e);
        }

        /// <summary>
        /// Returns false when the change concerns only a hidden new value and should not be
        /// forwarded; a change that makes a new value saved is rewritten as ItemAdded.
        /// </summary>
        internal bool ProcessChange(ICoreCollection<IResourceInfoValue> source, ref CoreCollectionChangedEventArgs e)
        {
            if (e.Reason.IsItemAdded())
            {
                IResourceInfoValue item = (IResourceInfoValue)e.Item;
                // A value added while still new is hidden, and its ItemAdded is held back until it
                // is saved.
                if (item.IsNew())
                {
                    newItems.Add(item);
                    return false;
                }
            }
            else if (e.Reason.IsItemRemoved())
            {
                IResourceInfoValue removedItem = (IResourceInfoValue)e.Item;
                // A hidden value was never reported, so its removal is not reported either.
                if (newItems.Remove(removedItem))
                {
                    return false;
                }
            }
            else if (e.Reason.IsItemChanged())
            {
                IResourceInfoValue changedItem = (IResourceInfoValue)e.Item;
                // Changes to a value that is still new stay invisible.
                if (changedItem.IsNew())
                {
                    return false;
                }
                // The value has just stopped being new, so consumers see it for the first time,
                // and the event is rewritten as ItemAdded.
                if (newItems.Remove(changedItem))
                {
                    e = CoreCollectionChangedEventArgs.ItemAdded(changedItem);
                }
            }
            else if (e.Reason.IsReset())
            {
                // On reset, hidden entries from this source that are no longer new or no longer
                // accessible are dropped, then every still-new value is hidden again.
                for (int i = newItems.Count - 1; i >= 0; i--)
                {
                    // Only entries whose ParentCollection is this source are reconsidered, so
                    // hidden values from the other source survive a reset of this one; the loop
                    // walks backwards because RemoveAt shifts later entries.
                    BusinessObject hiddenItem = (BusinessObject)newItems.GetAt(i);
                    if (hiddenItem.ParentCollection == source && (!hiddenItem.IsNew() || !hiddenItem.IsAccessible()))
                    {
                        newItems.RemoveAt(i);
                    }
                }
                foreach (IResourceInfoValue sourceItem in source.ItemsCore())
                {
                    if (sourceItem.IsNew())
                    {
                        newItems.Add(sourceItem);
                    }
                }
            }
            // Every other case, including a processed reset, is forwarded unchanged.
            return true;
        }

        /// <summary>
        /// Returns null when the stored row carries no id of the kind this field expects.
        /// </summary>
        internal IResourceInfoValue Resolve(ResourceInfoMapData.Value source)
        {
            if (Parent.IsResource())
            {
                // A labor category id takes precedence over a rate id if a row carries both.
                if (source.LaborCategoryId.HasValue)
                {
                    return LaborCategories.Resolve(source.LaborCategoryId.Value);
                }
                if (source.DirRateId.HasValue)
                {
                    return RateTableElements.Resolve(source.DirRateId.Value);
                }
                return null;
            }
            if (Parent.Field is ResourceFieldDefinition)
            {
                if (!source.ResFieldValueId.HasValue)
                {
                    return null;
                }
                return ((ResourceFieldDefinition)Parent.Field).ValueList.Resolve(source.ResFieldValueId.Value);
            }
            // Any field that is not a ResourceFieldDefinition is taken to be a
            // PrpResourceFieldDefinition and uses the proposal-level value id.
            if (!source.PrpResFieldValueId.HasValue)
            {
                return null;
            }
            return ((PrpResourceFieldDefinition)Parent.Field).ValueList.Resolve(source.PrpResFieldValueId.Value);
        }
    }
}
