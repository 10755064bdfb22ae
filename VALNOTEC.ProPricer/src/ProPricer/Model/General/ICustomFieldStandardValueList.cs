using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents a collection of standard values for the definition of a custom field with types 'value' and 'list'.</summary>
    /// <seealso cref="ICustomFieldStandardValue"/>
    /// <seealso cref="CustomFieldStandardValue"/>
    /// <seealso cref="CustomFieldStandardValueList"/>
    /// <seealso cref="EntityId"/>
    /// <remarks>This type is unsupported, and must not be used.</remarks>
    public interface ICustomFieldStandardValueList<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, ICustomFieldStandardValue {
        /// <summary>Defines the parent collection that this collection belongs to.</summary>
        ICustomFieldDefinition Parent { get; }

        /// <summary>Retrieves the standard value list element with the given entity id within this collection.</summary>
        /// <param name="id">The id of the standard value list element to find.</param>
        /// <returns>The standard value list element with the given id found within this collection.</returns>
        TObject Find(EntityId id);

        /// <summary>Retrieves the standard value list element with the given values.</summary>
        /// <param name="value">The value of the standard value list element to find.</param>
        /// <returns>The standard value list element with the given value found within this collection, if any; null otherwise.</returns>
        TObject Find(string value);
    }
}
