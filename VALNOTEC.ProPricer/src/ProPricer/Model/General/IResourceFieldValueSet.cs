using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents a set of resource fields and their corresponding values.</summary>
    /// <typeparam name="TValue">The type of values that each resource field holds in this value set.</typeparam>
    /// <seealso cref="IResourceFieldDefinition"/>
    /// <seealso cref="IResourceFieldDefinitionCollection{TObject}"/>
    /// <seealso cref="IResourceFieldDefaultValueProvider"/>
    public interface IResourceFieldValueSet<TValue> : IReadOnlyCollection<KeyValuePair<IResourceFieldDefinition, TValue>> {
        /// <summary>Defines the parent instance that contains this value set.</summary>
        object Parent { get; }

        /// <summary>Defines the definition collection to which the resource fields of this value set belong.</summary>
        IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions { get; }

        /// <summary>Retrieves or defines the value of the specified resource field in this value set.</summary>
        /// <param name="fieldIndex">The index of the resource field to retrieve.</param>
        TValue this[int fieldIndex] { get; set; }

        /// <summary>Retrieves or defines the value of the specified resource field in this value set.</summary>
        /// <param name="field">The resource field to retrieve.</param>
        TValue this[IResourceFieldDefinition field] { get; set; }

        /// <summary>Retrieves or defines the value of the specified resource field in this value set.</summary>
        /// <param name="fieldName">The name of the resource field to retrieve.</param>
        TValue this[string fieldName] { get; set; }

        /// <summary>Clears all values in this value set.</summary>
        void Clear();
    }

    /// <summary>Represents a set of resource fields and their corresponding values that are bound to a specific parent instance.</summary>
    /// <typeparam name="TParent">The type of the parent instance that contains this set.</typeparam>
    /// <typeparam name="TValue">The type of values that each resource field holds in this value set.</typeparam>
    /// <remarks>Instances of these value sets are typically returned by <see cref="ResourceAssignment"/>, <see cref="BaseResourceRateTableElement"/>, and <see cref="ResourceRateTableElement"/> via <see cref="IResourceFieldsRule.Values"/>, where the rule index is the value of the property <see cref="IResourceFieldsRule.ActiveIndex"/> for each respective parent type.</remarks>
    public interface IResourceFieldValueSet<TParent, TValue> : IResourceFieldValueSet<TValue> {
        /// <summary>Defines the parent instance that contains this value set.</summary>
        new TParent Parent { get; }
    }
}
