using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Represents the invalid properties in a <see cref="BOBrokenRule"/>.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
    public struct BOInvalidPropertyCollection : IReadOnlyList<BOInvalidProperty>
    {
        private DequeBuffer<BOInvalidProperty> items;

        /// <summary>
        /// Gets the number of items in the list.
        /// </summary>
        /// <returns>An <see cref="Int32"/> representing the count of items in the list.</returns>
        public int Count => items.Count;

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>
        /// A <see cref="DequeBuffer{T}.Enumerator"/> that represents the enumerator.
        /// </returns>
        public DequeBuffer<BOInvalidProperty>.Enumerator GetEnumerator() => items.GetEnumerator();

        /// <summary>
        /// The public GetEnumerator returns the concrete enumerator, so foreach on this type avoids
        /// boxing; these interface forms box it.
        /// </summary>
        IEnumerator<BOInvalidProperty> IEnumerable<BOInvalidProperty
                >.GetEnumerator() => this.GetEnumerator();

        System.Collections.IEnumerator
            System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

        /// <summary>
        /// Provides access to the internal collection by index.
        /// </summary>
        /// <param name="index">
        /// The index of the item to return. Zero is the first item in the list.
        /// </param>
        /// <returns>
        /// A <see cref="BOInvalidProperty"/> at the specified index.
        /// </returns>
        public BOInvalidProperty this[int index] => items[index];

        internal BOInvalidProperty Add(BOPropertyId id, string description)
        {
            // The object cast picks the general overload; a bare null would be ambiguous between
            // the reference-typed overloads.
            return Add(id, description, (object)null);
        }

        internal BOInvalidProperty Add(BOPropertyId id, string description,
            object value, ICoreObject source = null, string errorMessage = null)
        {
            var item = new BOInvalidProperty(id, description, value, source, errorMessage);
            this.Add(item);
            return item;
        }

        internal BOInvalidProperty Add<T>(BOPropertyId id, string description,
            FilterValue<T> value)
        {
            // An "any" filter is stored as the FilterValue itself; otherwise only its inner value
            // is kept. The object cast gives both branches one type.
            return this.Add(id, description, value.IsAny ? (object)value : value.Value);
        }

        internal BOInvalidProperty Add(BOPropertyId id, string description,
            IResourceFieldValueSet<IResourceFieldStandardValue> values)
        {
            // Each entry becomes a name/text pair; a key that does not implement
            // IEditableNameProvider throws InvalidCastException.
            return this.Add(id, description, values.Select(item => new KeyValuePair<string, string>(
                ((IEditableNameProvider)item.Key).Name, item.Value.GetText())));
        }

        internal BOInvalidProperty Add(BOPropertyId id, string description,
            IResourceFieldValueSet<ResourceFieldValueFilter> values)
        {
            return this.Add(id, description, values.Select(item => new KeyValuePair<string, string>(
                ((IEditableNameProvider)item.Key).Name, item.Value.GetText())));
        }

        internal BOInvalidProperty Add(BOPropertyId id, string description,
            IResourceFieldValueSet<ResourceFieldValueRule> values)
        {
            return this.Add(id, description, values.Select(item => new KeyValuePair<string, string>(
                ((IEditableNameProvider)item.Key).Name, item.Value.GetText())));
        }

        private BOInvalidProperty Add(BOPropertyId id, string description,
            IEnumerable<KeyValuePair<string, string>> values)
        {
            // Without the object cast, the array would bind back to this overload and recurse
            // forever. ToArray makes the deferred Select run once, here.
            return this.Add(id, description, (object)Algorithms.ToArray(values));
        }

        internal void Add(BOInvalidProperty item)
        {
            this.items.Add(item);
        }
    }

    /// <summary>
    /// Relates an error message to a business object's invalid state.
    /// </summary>
    public struct BOBrokenRule
    {
        private BOValidationRule rule;
        private BOValidationRuleError errorInfo;

        internal BOBrokenRule(BOValidationRule rule, BOValidationRuleError errorInfo)
        {
            this.rule = rule;
            this.errorInfo = errorInfo;
        }

        /// <summary>
        /// Gets the core validation rule instance associated with the broken rule.
        /// </summary>
        public BOValidationRule Rule => this.rule;

        /// <summary>
        /// Gets a value that indicates whether the rule state targets a single property,
        /// an object itself, or a set of properties.
        /// </summary>
        public BOBrokenRuleCategory Category
        {
            get
            {
                // No invalid properties means the rule concerns the object as a whole; two or more
                // make it a property set.
                switch (this.errorInfo.InvalidProperties.Count)
                {
                    case 0:
                        return BOBrokenRuleCategory.Object;
                    case 1:
                        return BOBrokenRuleCategory.SingleProperty;
                    default:
                        return BOBrokenRuleCategory.PropertySet;
                }
            }
        }

        /// <summary>
        /// Gets the current state of each property associated with the rule, encapsulated
        /// in a collection.
        /// </summary>
        public BOInvalidPropertyCollection InvalidProperties => this.errorInfo.InvalidProperties;

        /// <summary>
        /// Determines whether the validation rule is associated with the given property.
        /// </summary>
        /// <param name="propertyId">The id of a property to check.</param>
        /// <returns>
        /// True if the rule is considered broken by the presence of invalid data in the given
        /// property; otherwise false.
        /// </returns>
        public bool IsBrokenBy(BOPropertyId propertyId)
        {
            foreach (var item in this.errorInfo.InvalidProperties)
            {
                BOPropertyId itemId = item.Id;
                // A match is exact, or the query is an indexed id whose base equals a non-indexed
                // invalid id. For example, an invalid P is broken by P[2], but an invalid P[3] is
                // broken neither by P nor by P[2].
                if (itemId.Equals(propertyId) || (propertyId.HasIndex &&
                    !itemId.HasIndex && itemId.Equals((BOPropertyId)propertyId.Base)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the reason for the broken state of the rule.
        /// 
        /// The message is intended to be presented to the end user in typical error
        /// display scenarios.
        /// </summary>
        public string ErrorMessage => this.errorInfo.Message;

        /// <summary>
        /// Gets a value that describes the name of the rule.
        /// </summary>
        public BOBrokenRuleType Type => this.errorInfo.Type;

        /// <summary>
        /// Gets a value that indicates whether the broken rule requires recalculation.
        /// </summary>
        public bool IsCritical => this.errorInfo.IsCritical;

        /// <summary>
        /// Returns the value of the <see cref="ErrorMessage"/> property.
        /// </summary>
        /// <returns>A <see cref="System.String"/> representing the error message
        /// for the current instance.</returns>
        public override string ToString() => this.ErrorMessage;
    }

    /// <summary>
    /// Represents a list of an object's invalid data reporting states.
    /// </summary>
    /// <remarks>
    /// It combines the encapsulation of business logic for the object with a simple and
    /// abstract list interface.
    /// </remarks>
    public class BOBrokenRuleCollection : InternalListBase<BOBrokenRule>
    {
        /// <summary>
        /// This shared instance is returned for every empty result, so it must never be modified.
        /// </summary>
        internal static readonly BOBrokenRuleCollection Empty = new BOBrokenRuleCollection();

        /// <summary>
        /// Only derived classes in this assembly can construct one; other code obtains instances
        /// through CreateWrapper or Empty.
        /// </summary>
        private protected BOBrokenRuleCollection()
        {
        }

        /// <summary>
        /// Returns a collection of the critical broken rules.
        /// </summary>
        public BOBrokenRuleCollection GetCritical()
        {
            // When no rule is critical, this returns the shared Empty instance.
            return CreateWrapper(new DequeBuffer<BOBrokenRule>(this.Where(item => item.IsCritical)));
        }

        /// <summary>
        /// Determines whether the collection contains the given item.
        /// </summary>
        protected sealed override bool ContainsItem(BOBrokenRule item)
        {
            // Membership lookups are not supported on broken rules; any call here always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a zero-based index of the given item in the collection.
        /// </summary>
        protected sealed override int IndexOfItem(BOBrokenRule item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a wrapper that encapsulates the give item collection.
        /// </summary>
        protected static BOBrokenRuleCollection CreateWrapper(DequeBuffer<BOBrokenRule> items)
        {
            // Empty inputs collapse to the shared instance instead of allocating a new wrapper.
            if (items.Count == 0)
            {
                return Empty;
            }
            return new BOBrokenRuleCollection { items = items };
        }
    }
}
