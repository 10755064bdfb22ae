using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents a collection of standard values for the definition of a resource field with types 'value' and 'list'.</summary>
    /// <seealso cref="IResourceFieldStandardValue"/>
    /// <seealso cref="ResourceFieldStandardValue"/>
    /// <seealso cref="ResourceFieldStandardValueList"/>
    /// <seealso cref="EntityId"/>
    /// <remarks>This type is unsupported, and must not be used.</remarks>
    public interface IResourceFieldStandardValueList<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, IResourceFieldStandardValue {
        /// <summary>Defines the parent collection that this collection belongs to.</summary>
        IResourceFieldDefinition Parent { get; }

        /// <summary>Retrieves the standard value list element with the given entity id within this collection.</summary>
        /// <param name="id">The id of the standard value list element to find.</param>
        /// <returns>The standard value list element with the given id found within this collection.</returns>
        TObject Find(EntityId id);

        /// <summary>Retrieves the standard value list element with the given value.</summary>
        /// <param name="value">The value of the standard value list element to find.</param>
        /// <returns>The standard value list element with the given value found within this collection, if any; null otherwise.</returns>
        TObject Find(object value);

        /// <summary>Retrieves the standard value list element with the given values.</summary>
        /// <param name="value">The value of the standard value list element to find.</param>
        /// <returns>The standard value list element with the given value found within this collection, if any; null otherwise.</returns>
        TObject Find(string value);

        /// <summary>Retrieves the standard value list element with the given numeric value.</summary>
        /// <param name="value">The numeric value of the standard value list element to find.</param>
        /// <returns>The standard value list element with the given value found within this collection, if any; null otherwise.</returns>
        TObject Find(double value);
    }
}
