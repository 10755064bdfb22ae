/*
 * Builds read-only views over an algorithm's burden cost elements and COM definitions from data
 * containers. BurdenCostElementCollection wraps each data item in a BurdenCostElement and indexes
 * the elements case-insensitively by code and by name. It also sorts them into regular, cost-level
 * and rate-modifier lists by type. COMDefinitionCollection keeps definitions in input order and
 * finds them by a linear, case-insensitive name search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Pricing;

namespace VALNOTEC.ProPricer.Model
{
    [DebuggerDisplay("Count = {Count}")]
    public sealed class BurdenCostElementCollection :
        IBurdenCostElementCollection<BurdenCostElement>
    {
        /// <summary>
        /// Add records the current Count before appending, so an element's TypeSetIndex equals its
        /// position in that list. For example, the third regular element gets 2.
        /// </summary>
        private sealed class TypeSet : InternalListBase<BurdenCostElement>
        {
            internal void Add(BurdenCostElement item)
            {
                item.TypeSetIndex = Count;
                AddItem(item);
            }
        }

        /// <summary>
        /// Keyed by Code, which falls back to Name. This set also provides Count, positional access
        /// and enumeration.
        /// </summary>
        private KeyedSetBuffer<string, BurdenCostElement> itemByCode;
        private KeyedSetBuffer<string, BurdenCostElement> itemByName;

        private TypeSet regularTypeSet = new TypeSet();
        private TypeSet costLevelTypeSet = new TypeSet();
        private TypeSet rateModifierTypeSet = new TypeSet();

        internal BurdenCostElementCollection(Algorithm parent, DataContainer<AlgorithmData.BurdenCostElement> content)
        {
            Parent = parent;

            itemByCode = new KeyedSetBuffer<string, BurdenCostElement>(content.Count, CodeProvider.GetExtractor<BurdenCostElement>(), StringComparer.OrdinalIgnoreCase);
            itemByName = new KeyedSetBuffer<string, BurdenCostElement>(content.Count, NameProvider.GetExtractor<BurdenCostElement>(), StringComparer.OrdinalIgnoreCase);

            // Each element is added to both keyed sets. A type that matches none of the three
            // lists gives a null type set, and the element keeps a TypeSetIndex of -1.
            for (int i = 0; i < content.Count; ++i)
            {
                var item = new BurdenCostElement(this, i, content[i]);
                itemByCode.Add(item);
                itemByName.Add(item);

                var typeSet = GetTypeSet(item.Type);
                typeSet?.Add(item);
            }
        }

        public Algorithm Parent { get; }

        public int Count => itemByCode.Count;

        public BurdenCostElement this[int position] => itemByCode.GetAt(position);

        /// <summary>
        /// Matching ignores case. When nothing matches, the default value, null, is returned.
        /// </summary>
        public BurdenCostElement FindCode(string code) => itemByCode.Find(code).GetValueOrDefault();

        public BurdenCostElement FindName(string name) => itemByName.Find(name).GetValueOrDefault();

        public KeyedSetBuffer<string, BurdenCostElement>.Enumerator GetEnumerator() => itemByCode.GetEnumerator();

        IEnumerator<BurdenCostElement> IEnumerable<BurdenCostElement>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IAlgorithm IAlgorithmComponent.Owner => Parent;

        public IReadOnlyList<BurdenCostElement> Regular => regularTypeSet;

        public IReadOnlyList<BurdenCostElement> CostLevel => costLevelTypeSet;

        public IReadOnlyList<BurdenCostElement> RateModifier => rateModifierTypeSet;

        /// <summary>
        /// The type is tested for regular, then cost level, then rate modifier, and the first match
        /// wins. A type matching none of them returns null.
        /// </summary>
        private TypeSet GetTypeSet(BurdenCostElementType type)
        {
            if (type.IsRegular())
            {
                return regularTypeSet;
            }

            if (type.IsCostLevel())
            {
                return costLevelTypeSet;
            }

            if (type.IsRateModifier())
            {
                return rateModifierTypeSet;
            }

            return null;
        }
    }

    public sealed class BurdenCostElement :
        IBurdenCostElement
    {
        internal AlgorithmData.BurdenCostElement data;

        internal BurdenCostElement(BurdenCostElementCollection parentCollection, int position, AlgorithmData.BurdenCostElement data)
        {
            ParentCollection = parentCollection;
            Position = position;
            TypeSetIndex = -1;

            this.data = data;

            // Empty code and description are turned into null so that the Code and Description
            // properties fall back to Name. For example, an empty Code with Name "Fringe" gives
            // Code "Fringe".
            if (this.data.Code == string.Empty)
            {
                this.data.Code = null;
            }

            if (this.data.Description == string.Empty)
            {
                this.data.Description = null;
            }
        }

        public Algorithm Parent => ParentCollection.Parent;

        public BurdenCostElementCollection ParentCollection { get; private set; }

        public int Position { get; }

        public string Code => data.Code ?? data.Name;

        public string Name => data.Name;

        public string Description => data.Description ?? data.Name;

        public BurdenCostElementType Type => data.Type;

        public int TypeSetIndex { get; internal set; }

        public bool IsPrintable => data.Printable;

        /// <summary>
        /// Uses the raw data.Code, so an element with no code shows empty quotes rather than its
        /// name.
        /// </summary>
        public override string ToString()
        {
            return typeof(BurdenCostElement).Name + " [Code: \"" + data.Code + "\" Name: \"" + data.Name + "\"]";
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IAlgorithm IAlgorithmComponent.Owner => Parent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IBurdenCostElementCollection<IBurdenCostElement> IBurdenCostElement.Container => ParentCollection;
    }

    [DebuggerDisplay("Count = {Count}")]
    public sealed class COMDefinitionCollection :
        ICOMDefinitionCollection<COMDefinition>
    {
        private DequeBuffer<COMDefinition> items;

        internal COMDefinitionCollection(Algorithm parent, DataContainer<AlgorithmData.COMDefinition> content)
        {
            Parent = parent;

            items = new DequeBuffer<COMDefinition>(content.Count);

            for (int i = 0; i < content.Count; ++i)
            {
                var item = new COMDefinition(this, i, content[i]);
                items.Add(item);
            }
        }

        public Algorithm Parent { get; }

        public int Count => items.Count;

        public COMDefinition this[int position] => items[position];

        /// <summary>
        /// Returns the first definition whose name matches, ignoring case, or null if none does.
        /// </summary>
        public COMDefinition Find(string name)
        {
            foreach (var item in items)
                if (string.Equals(name, item.Name, StringComparison.OrdinalIgnoreCase))
                    return item;

            return null;
        }

        public DequeBuffer<COMDefinition>.Enumerator GetEnumerator() => items.GetEnumerator();

        IEnumerator<COMDefinition> IEnumerable<COMDefinition>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IAlgorithm IAlgorithmComponent.Owner => Parent;
    }
}
