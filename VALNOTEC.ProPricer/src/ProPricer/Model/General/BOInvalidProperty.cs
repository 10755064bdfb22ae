using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core.Collections;
namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Represents a structure that encapsulates a detailed reporion of a broken
    /// validation rule.
    /// </summary>
    [DebuggerDisplay("Property: {Id} Value: {Value}")]
    public struct BOInvalidProperty
    {
        internal BOInvalidProperty(BOPropertyId id, string description, object value, ICoreObject source, string errorMessage)
        {
            // Without a source object the Source stays empty.
            Id = id;
            Description = description;
            Value = value;
            Source = source == null ? default(BOComponentInfo) : new BOComponentInfo(source);
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Gets the id of the property.
        /// </summary>
        public BOPropertyId Id { get; }

        /// <summary>
        /// Gets a brief description of the property.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets the property value that caused the invalid state.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Gets the collection of the invalid values when the property is a list.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> ValueList
        {
            // This is null unless Value is a sequence of name/text pairs, as stored by the
            // resource field value Add overloads. A scalar value such as a number or string yields
            // null.
            get { return this.Value as IEnumerable<KeyValuePair<string, string>>; }
        }

        /// <summary>
        /// Gets the original validated object this instance is connected to.
        /// </summary>
        public BOComponentInfo Source { get; }

        /// <summary>
        /// Gets a property-specific detailed reporting state of the broken rule.
        /// </summary>
        public string ErrorMessage { get; }
    }
}
