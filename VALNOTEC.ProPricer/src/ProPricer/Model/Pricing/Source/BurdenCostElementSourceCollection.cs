/*
 * Owns the ordered list of burden cost elements for one algorithm source, plus three views
 * (regular, cost-level and rate-modifier types), each sorted by position. Adding, removing and
 * moving elements renumber the positions stored in the elements and report every index change to
 * the owner through OnElementPositionChanged, passing the old index. Elements call OnItemChanged
 * and OnItemTypeChanged after their own setters, and every change raises Changed. WriteContent and
 * ReadContent store the list as child elements under one container element.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Source
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.General;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml.Linq;

    public sealed class BurdenCostElementSourceCollection : VALNOTEC.Core.Collections.InternalListBase<BurdenCostElementSource>, ICoreObservableCollection, IBurdenCostElementCollection<BurdenCostElementSource>
    {
        #region Constructor

        internal BurdenCostElementSourceCollection(AlgorithmSource owner)
        {
            Owner = owner;
        }

        #endregion

        /// <summary>
        /// Views kept sorted by Position; an element whose Type fits none of the three groups is in
        /// no view.
        /// </summary>
        private readonly TypeSet regularTypeSet = new TypeSet();
        private readonly TypeSet costLevelTypeSet = new TypeSet();
        private readonly TypeSet rateModifierTypeSet = new TypeSet();

        public AlgorithmSource Owner { get; private set; }

        #region Editing

        /// <summary>
        /// The new element comes back in an open edit session, which the caller ends or cancels.
        /// </summary>
        public BurdenCostElementSource AddNew()
        {
            var e = new BurdenCostElementSource();
            e.InitializeNew();
            Add(e);
            return e;
        }

        internal BurdenCostElementSource Add(VALNOTEC.ProPricer.Data.Core.DTO.AlgorithmData.BurdenCostElement source)
        {
            var e = new BurdenCostElementSource();
            e.Initialize(source);
            Add(e);
            return e;
        }

        private void Add(BurdenCostElementSource item)
        {
            // Keeps every position within a short, the type COMDefinitionSource stores element
            // positions in.
            if (Count == short.MaxValue)
                throw new ProPricerException(string.Format(Model.Core.BOPropertyExceptionMessage.BurdenCostElement_MaxCount, short.MaxValue));

            AddItem(item);
            item.container = this;
            // Position is set before the type set insert, which places the element by comparing
            // positions.
            item.position = Count - 1;

            var typeSet = GetTypeSet(item.Type);
            typeSet?.Add(item);

            RaiseChanged(CoreCollectionChangedEventArgs.ItemAdded(item));
        }

        internal void Remove(BurdenCostElementSource item, bool deleting = false)
        {
            var oldPosition = item.position;
            // Only Delete passes deleting true, and then the owner hears of the removal before and
            // after it. CancelEdit of a new element removes it without those calls.
            if (deleting)
                Owner.OnElementDeleting(item);

            RemoveItemAt(oldPosition);

            var typeSet = GetTypeSet(item.Type);
            typeSet?.Remove(item);

            if (deleting)
                Owner.OnElementDeleted(item);

            // Each element after the gap moves down one and the owner gets its old index, so
            // removing index 2 of 5 reports 3 becoming 2 and 4 becoming 3.
            for (var i = oldPosition; i < Count; i++)
                UpdatePosition(items[i], value: i);

            item.container = null;
            RaiseChanged(CoreCollectionChangedEventArgs.ItemRemoved(item));
        }

        internal void SetPosition(BurdenCostElementSource item, int value)
        {
            // Out-of-range targets are clamped to the ends, so -5 moves to 0 and a value past the
            // end moves to Count - 1.
            value = Math.Max(0, Math.Min(value, Count - 1));
            var oldValue = item.position;

            if (value == oldValue)
                return;

            // Moving 1 to 3 shifts the items at 2 and 3 down to 1 and 2, then places the item at
            // 3. Each step reports its own old index.
            // The moved item first takes the index Count, which no reference uses (a base may be
            // -1 or -2), so references remapped for the shifted items never share an index with
            // its own.
            UpdatePosition(item, value: Count);
            if (value > oldValue)
            {
                for (var index = oldValue; index < value; index++)
                    MoveItem(items[index + 1], position: index);
            }
            else
            {
                for (var index = oldValue; index > value; index--)
                    MoveItem(items[index - 1], position: index);
            }

            MoveItem(item, value);

            // Only the moved element changes order relative to the others in its set, so taking it
            // out and reinserting it by its new Position re-sorts the set.
            var typeSet = GetTypeSet(item.Type);
            if (typeSet != null)
            {
                typeSet.Remove(item);
                typeSet.Add(item);
            }

            // A single Refresh is raised, as several elements changed index.
            RaiseChanged(CoreCollectionChangedEventArgs.Refresh);
        }

        private void MoveItem(BurdenCostElementSource item, int position)
        {
            // The slot is written before renumbering, so during the shift loop one element briefly
            // sits in two slots until the next step or the final move overwrites one.
            items[position] = item;
            UpdatePosition(item, value: position);
        }

        private void UpdatePosition(BurdenCostElementSource item, int value)
        {
            // Reads the old index through Position before overwriting it, so the owner can be told
            // where the element was.
            var oldValue = item.Position;
            item.position = value;
            Owner.OnElementPositionChanged(item, oldValue);
        }

        internal void OnItemTypeChanged(BurdenCostElementSource item, BurdenCostElementType oldValue)
        {
            var oldTypeSet = GetTypeSet(oldValue);
            var newTypeSet = GetTypeSet(item.Type);
            // Types in the same group share a set, so the element moves only when its group
            // changes.
            if (newTypeSet != oldTypeSet)
            {
                oldTypeSet?.Remove(item);
                newTypeSet?.Add(item);
            }

            OnItemChanged(item);
        }

        internal void OnItemChanged(BurdenCostElementSource item)
        {
            RaiseChanged(CoreCollectionChangedEventArgs.ItemChanged(item));
        }

        private void RaiseChanged(CoreCollectionChangedEventArgs e)
        {
            Changed?.Invoke(this, e);
        }

        #endregion

        #region IAlgorithmMemberCollection

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] IAlgorithm IAlgorithmComponent.Owner => Owner;

        #endregion

        #region ICostElementDefinitionCollection

        public IReadOnlyList<BurdenCostElementSource> Regular => regularTypeSet;

        public IReadOnlyList<BurdenCostElementSource> CostLevel => costLevelTypeSet;

        public IReadOnlyList<BurdenCostElementSource> RateModifier => rateModifierTypeSet;

        /// <summary>
        /// Returns null for a type in none of the groups, which callers skip with ?. or a null
        /// check.
        /// </summary>
        private TypeSet GetTypeSet(BurdenCostElementType type)
            => type.IsRegular() ? regularTypeSet :
               type.IsCostLevel() ? costLevelTypeSet :
               type.IsRateModifier() ? rateModifierTypeSet :
               null;

        private sealed class TypeSet : VALNOTEC.Core.Collections.InternalListBase<BurdenCostElementSource>
        {
            internal void Add(BurdenCostElementSource item)
            {
                // Binary search for the first element whose Position is greater than the item's;
                // with positions 1, 4 and 7, an item at 5 goes in at index 2.
                int index = 0;
                int end = Count - 1;
                while (index <= end)
                {
                    int middle = VALNOTEC.Core.MathUtils.Median(index, end);
                    var current = this[middle];
                    if (item.Position < current.Position)
                        end = middle - 1;
                    else
                        index = middle + 1;
                }
                InsertItem(index, item);
            }

            private void InsertItem(int index, BurdenCostElementSource item)
            {
                base.InsertItem(index, item);
                // Every element from the insertion point on shifts right, so their typeSetIndex
                // values are rewritten.
                UpdateIndexes(index);
            }

            internal void Remove(BurdenCostElementSource item)
            {
                // Relies on typeSetIndex being current, which InsertItem and UpdateIndexes keep up
                // to date.
                RemoveItemAt(item.typeSetIndex);
                UpdateIndexes(start: item.typeSetIndex);
                item.typeSetIndex = -1;
            }

            private void UpdateIndexes(int start)
            {
                for (var i = start; i < items.Count; i++)
                    items[i].typeSetIndex = i;
            }
        }

        #endregion

        #region Events

        public event CoreCollectionChangedEventHandler Changed;

        #endregion

        #region Serialization

        internal void WriteContent(XElement ownerElement)
        {
            // An empty collection writes no container element, and ReadContent treats a missing
            // one as empty.
            if (Count == 0)
                return;

            var containerElement = new XElement(XKeys.Container);

            foreach (var item in this)
            {
                var element = new XElement(XKeys.Element);
                item.WriteContent(element);
                containerElement.Add(element);
            }

            ownerElement.Add(containerElement);
        }

        internal void ReadContent(XElement ownerElement)
        {
            var containerElement = ownerElement.Element(XKeys.Container);
            if (containerElement == null)
                return;

            foreach (var element in containerElement.Elements(XKeys.Element))
            {
                var e = new BurdenCostElementSource();
                // Added before reading, so the element has a container and position when its
                // setters scan for clashes and raise notifications. It first joins the type set
                // for whatever Type its data holds, and SetType later moves it.
                Add(e);
                e.ReadContent(element);
            }
        }

        #endregion

        private static class XKeys
        {
            public const string Container = "BurdenCostElements";
            public const string Element = "BurdenCostElement";
        }
    }
}
