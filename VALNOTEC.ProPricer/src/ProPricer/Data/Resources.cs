using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data {
    public static class ResourceTypeDescriptor {
        #region Instance Members

        /// <summary>
        /// Being static readonly true, CompareTo always orders by the numeric enum value, and the
        /// text branch is never taken.
        /// </summary>
        public static readonly bool SortByValue = true;

        #endregion
    }

    /// <summary>
    /// Wraps a ResourceType with its display text. Equality and hashing ignore Text. A default
    /// instance has a null Text.
    /// </summary>
    public struct ResourceTypeValue : IEquatable<ResourceTypeValue>, IComparable<ResourceTypeValue>, IComparable {
        #region Data

        public readonly ResourceType Value;

        public readonly string Text;

        #endregion

        #region Constructors

        public ResourceTypeValue(ResourceType value) {
            this.Value = value;
            // The text is captured once here and is not refreshed later.
            this.Text = General.EnumTextProvider.GetText(value);
        }

        #endregion

        #region Instance Members

        public bool Equals(ResourceTypeValue other) => Value == other.Value;

        public override bool Equals(object obj) => obj is ResourceTypeValue && Equals((ResourceTypeValue)obj);

        public override int GetHashCode() => (int)Value;

        /// <summary>
        /// Compares the current instance with another object of the same type and returns 
        /// an integer that indicates whether the current instance precedes, follows, or occurs in the same
        /// position in the sort order as the other object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>A value that indicates the relative order of the objects being compared. The return value
        /// has these meanings:
        ///  
        /// Value   Meaning
        ///  
        /// Less than zero   This instance precedes other in the sort order.
        ///  
        /// Zero This instance occurs in the same position in the sort order as other.
        ///  
        /// Greater than zero    This instance follows other in the sort order.
        ///  
        /// </returns>
        public int CompareTo(ResourceTypeValue other) {
            // Ordering by value stays consistent with Equals. Ordering by text would use the
            // current culture's string comparison.
            return ResourceTypeDescriptor.SortByValue ? ((int)Value).CompareTo((int)other.Value) :
                Comparer<string>.Default.Compare(Text, other.Text);
        }

        /// <summary>
        /// A null argument or a value of another type makes the cast throw.
        /// </summary>
        int IComparable.CompareTo(object obj) => CompareTo((ResourceTypeValue)obj);

        public override string ToString() => Text;

        #endregion

        #region Operators

        /// <summary>
        /// Each conversion builds a new value and looks up its text again.
        /// </summary>
        public static implicit operator ResourceTypeValue(ResourceType x) => new ResourceTypeValue(x);
        public static implicit operator ResourceType(ResourceTypeValue x) => x.Value;

        public static bool operator ==(ResourceTypeValue x, ResourceTypeValue y) => x.Equals(y);
        public static bool operator !=(ResourceTypeValue x, ResourceTypeValue y) => !x.Equals(y);

        #endregion
    }
}
