using VALNOTEC.ProPricer.Data;
using System;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the server-side representation of a collection of resource field definitions.</summary>
    /// <seealso cref="IResourceFieldDefinition"/>
    /// <seealso cref="ResourceFieldDefinition"/>
    /// <seealso cref="ResourceFieldDefinitionCollection"/>
    /// <seealso cref="EntityId"/>
    /// <seealso cref="ResourceFieldDataType"/>
    public interface IResourceFieldDefinitionCollection<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, IResourceFieldDefinition {
        /// <summary>Retrieves the resource field definition with the given entity id within this collection.</summary>
        /// <param name="id">The id of the resource field definition to find.</param>
        /// <returns>The resource field definition with the given id found within this collection, if any; null otherwise.</returns>
        TObject Find(EntityId id);

        /// <summary>Retrieves the resource field definition with the given name within this collection.</summary>
        /// <param name="name">The name of the resource field definition to find.</param>
        /// <returns>The resource field definition object with the specified <paramref name="name"/> within this collection, if found; null otherwise.</returns>
        TObject Find(string name);

        /// <summary>
        /// Reorders the definitions by the integer key the delegate returns for each element.
        /// Before calling, make sure the delegate gives every element a distinct key, so the
        /// resulting order is unambiguous.
        /// </summary>
        void UpdateOrder(Func<TObject, int> provider);

        /// <summary>
        /// Redeclared so indexing returns the typed definition instead of the base element type.
        /// </summary>
        new TObject this[int index] { get; }
    }
}
