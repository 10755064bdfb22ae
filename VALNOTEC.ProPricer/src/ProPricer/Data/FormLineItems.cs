/*
 * Turns every value of two enums into a named line-item object, and keeps all of them in a single
 * read-only collection per enum. Each collection is a static field, built when its item class is
 * first used. It enumerates every value of the enum, wraps each value, and keys the items by their
 * display text without regard to case. Equality, hashing and ordering of an item all rest on its
 * enum value and nothing else. The DOEForm4620 pair and the FWP pair have the same shape and
 * differ only in the enum they wrap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace VALNOTEC.ProPricer.Data {
    public sealed class DOEForm4620LineItem : INameProvider, IEquatable<DOEForm4620LineItem>, IComparable<DOEForm4620LineItem> {
        #region Static

        /// <summary>
        /// The item constructor is internal, so code outside this assembly can only get items from
        /// this shared collection.
        /// </summary>
        public static readonly DOEForm4620LineItemCollection Items = new DOEForm4620LineItemCollection();

        #endregion

        #region Constructors

        internal DOEForm4620LineItem(DOEForm4620LineItemType type) {
            this.Type = type;
            // Name is set once, from the enum's display text. The collection uses it as the lookup
            // key, so it must not change after construction.
            this.Name = General.EnumTextProvider.GetText(type);
        }

        #endregion

        #region Instance Indexed Source

        /// <summary>
        /// This is the enum's numeric value, not the item's position in Items. The two match only
        /// when the enum values run 0, 1, 2 and so on, in the order GetValues returns them.
        /// </summary>
        public int Index => (int)Type;

        #endregion

        #region Instance Keyed Source

        public DOEForm4620LineItemType Type { get; }

        public string Name { get; }

        #endregion

        #region Instance Members

        public override string ToString() => Name;

        /// <summary>
        /// Only Type is compared, so two separate instances wrapping the same enum value are equal.
        /// A null argument gives false.
        /// </summary>
        public bool Equals(DOEForm4620LineItem other) => !ReferenceEquals(other, null) && Type == other.Type;

        public override bool Equals(object obj) => Equals(obj as DOEForm4620LineItem);

        /// <summary>
        /// The hash is the enum value itself, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode() => (int)Type;

        /// <summary>
        /// A non-null item sorts after null. Otherwise items sort by their enum number: comparing
        /// values 2 and 5 returns -1.
        /// </summary>
        public int CompareTo(DOEForm4620LineItem other) => !ReferenceEquals(other, null) ? Index.CompareTo(other.Index) : 1;

        #endregion

        #region Operators

        /// <summary>
        /// Handles a null left operand: null == null is true, and null == item is false.
        /// </summary>
        public static bool operator ==(DOEForm4620LineItem x, DOEForm4620LineItem y) =>
            !ReferenceEquals(x, null) ? x.Equals(y) : ReferenceEquals(y, null);

        public static bool operator !=(DOEForm4620LineItem x, DOEForm4620LineItem y) => !(x == y);

        #endregion
    }

    [DebuggerDisplay("Count = {Count}")]
    public sealed class DOEForm4620LineItemCollection : IReadOnlyList<DOEForm4620LineItem> {
        #region Data

        private VALNOTEC.Core.Collections.KeyedSetBuffer<string, DOEForm4620LineItem> items;

        #endregion

        #region Constructors

        internal DOEForm4620LineItemCollection() {
            // Builds one item per enum value and keys it by Name with CurrentCultureIgnoreCase, so
            // two names that differ only in case map to the same key.
            this.items = new VALNOTEC.Core.Collections.KeyedSetBuffer<string, DOEForm4620LineItem>(
                VALNOTEC.Core.EnumDescriptor.GetValues<DOEForm4620LineItemType>().Select(type => new DOEForm4620LineItem(type)),
                NameProvider.GetExtractor<DOEForm4620LineItem>(),
                StringComparer.CurrentCultureIgnoreCase);
        }

        #endregion

        #region IReadOnlyCollection<DOEForm4620LineItem> Members

        public int Count => items.Count;

        #endregion

        #region IReadOnlyList<DOEForm4620LineItem> Members

        /// <summary>
        /// Indexes by position in the buffer, not by Index.
        /// </summary>
        public DOEForm4620LineItem this[int index] => items.GetAt(index);

        /// <summary>
        /// Returns null instead of throwing when no name matches. Because the key comparer ignores
        /// case, Find works with any casing of a name.
        /// </summary>
        public DOEForm4620LineItem Find(string name) => items.TryGetItem(name, out var result) ? result : null;

        public IEnumerator<DOEForm4620LineItem> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion
    }

    /// <summary>
    /// Same design as DOEForm4620LineItem, but over FWPFormLineItemType.
    /// </summary>
    public sealed class FWPFormLineItem : INameProvider, IEquatable<FWPFormLineItem>, IComparable<FWPFormLineItem> {
        #region Static

        public static readonly FWPFormLineItemCollection Items = new FWPFormLineItemCollection();

        #endregion

        #region Constructors

        internal FWPFormLineItem(FWPFormLineItemType type) {
            this.Type = type;
            this.Name = General.EnumTextProvider.GetText(type);
        }

        #endregion

        #region Instance Indexed Source

        public int Index => (int)Type;

        #endregion

        #region Instance Keyed Source

        public FWPFormLineItemType Type { get; }

        public string Name { get; }

        #endregion

        #region Instance Members

        public override string ToString() => Name;

        public bool Equals(FWPFormLineItem other) => !ReferenceEquals(other, null) && Type == other.Type;

        public override bool Equals(object obj) => Equals(obj as FWPFormLineItem);

        public override int GetHashCode() => (int)Type;

        public int CompareTo(FWPFormLineItem other) => !ReferenceEquals(other, null) ? Index.CompareTo(other.Index) : 1;

        #endregion

        #region Operators

        public static bool operator ==(FWPFormLineItem x, FWPFormLineItem y) =>
            !ReferenceEquals(x, null) ? x.Equals(y) : ReferenceEquals(y, null);

        public static bool operator !=(FWPFormLineItem x, FWPFormLineItem y) => !(x == y);

        #endregion
    }

    [DebuggerDisplay("Count = {Count}")]
    public sealed class FWPFormLineItemCollection : IReadOnlyList<FWPFormLineItem> {
        #region Data

        private VALNOTEC.Core.Collections.KeyedSetBuffer<string, FWPFormLineItem> items;

        #endregion

        #region Constructors

        internal FWPFormLineItemCollection() {
            // As with the DOE collection, every FWPFormLineItemType value becomes one item, keyed
            // case-insensitively by its display text.
            this.items = new VALNOTEC.Core.Collections.KeyedSetBuffer<string, FWPFormLineItem>(
                VALNOTEC.Core.EnumDescriptor.GetValues<FWPFormLineItemType>().Select(type => new FWPFormLineItem(type)),
                NameProvider.GetExtractor<FWPFormLineItem>(),
                StringComparer.CurrentCultureIgnoreCase);
        }

        #endregion

        #region IReadOnlyCollection<FWPFormLineItem> Members

        public int Count => items.Count;

        #endregion

        #region IReadOnlyList<FWPFormLineItem> Members

        public FWPFormLineItem this[int index] => items.GetAt(index);

        /// <summary>
        /// Returns null when the name is unknown.
        /// </summary>
        public FWPFormLineItem Find(string name) => items.TryGetItem(name, out var result) ? result : null;

        public IEnumerator<FWPFormLineItem> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion
    }
}
