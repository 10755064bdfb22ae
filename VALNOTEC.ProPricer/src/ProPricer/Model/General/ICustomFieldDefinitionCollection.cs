using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the server-side representation of a collection of custom field definitions.</summary>
    /// <seealso cref="ICustomFieldDefinition"/>
    /// <seealso cref="CustomFieldDefinition"/>
    /// <seealso cref="CustomFieldDefinitionCollection"/>
    /// <seealso cref="EntityId"/>
    /// <seealso cref="CustomFieldType"/>
    /// <seealso cref="CustomFieldDataType"/>
    public interface ICustomFieldDefinitionCollection<out TObject> : IBusinessObjectCollection<TObject>, ICustomFieldDefinitionComponent where TObject : class, ICustomFieldDefinition {
        /// <summary>Retrieves the custom field definition with the given entity id within this collection.</summary>
        /// <param name="id">The id of the custom field definition to find.</param>
        /// <returns>The custom field definition with the given id found within this collection, if any; null otherwise.</returns>
        TObject Find(EntityId id);

        /// <summary>Retrieves the custom field definition with the given name within this collection.</summary>
        /// <param name="name">The name of the custom field definition to find.</param>
        /// <returns>The custom field definition object with the specified <paramref name="name"/> within this collection, if found; null otherwise.</returns>
        TObject Find(string name);

        /// <summary>
        /// Redeclares the indexer so callers get the definition type directly, with no cast from
        /// the base collection's element type.
        /// </summary>
        new TObject this[int index] { get; }
    }
}
