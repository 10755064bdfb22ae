using System;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Represents a structure that provides basic concrete type-related information about an
    /// object as its general properties and element description.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public struct BOComponentInfo : IEquatable<BOComponentInfo>
    {
        //! Class Interface Methods !//

        internal BOComponentInfo(ICoreObject component)
        {
            // A null component throws NullReferenceException on the next line. Description and
            // Title are read once here, so later changes on the component are not reflected.
            this.Component = component;
            this.Description = component.ComponentDescription;
            this.Title = component.ComponentTitle;
        }

        //! Properties Interface Methods !//

        /// <summary>
        /// Gets the object instance this data pertains to.
        /// </summary>
        public ICoreObject Component { get; }

        /// <summary>
        /// Gets a value that describes the context of the object in a calculation scope.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets a value that identifies the owner of the object.
        /// </summary>
        public string Title { get; }

        //! Class Interface Methods !//

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // Only the component is hashed, consistent with Equals; the default instance hashes to
            // 0.
            return this.Component?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>
        /// true if obj and this instance are the same type and represent the same value;
        /// otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            return obj is BOComponentInfo && this.Equals((BOComponentInfo)obj);
        }

        public bool Equals(BOComponentInfo other)
        {
            // Identity is the component reference alone. Description and Title are ignored, so two
            // instances taken from one component at different times are equal.
            return this.Component == other.Component;
        }

        /// <summary>
        /// Returns a string representation of the current <see cref="BOComponentInfo"/>.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        /// <example>
        /// By default, the value is composed of the object 
        /// <see cref="Description"/> followed by the <see cref="Title"/> in quotes.
        /// 
        /// For instance, an item on a product quote sheet:
        /// 
        ///     "QuoteItem 'Contacts Site'"
        /// 
        /// </example>
        public override string ToString()
        {
            if (this.Component == null)
            {
                // The default instance has no component and prints the literal text "null" rather
                // than returning null.
                return "null";
            }
            return this.Description + " '" + this.Title + "'";
        }
    }
}
