namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to a default resource field value for a resource field in this instance.</summary>
    /// <seealso cref="IEditableResourceFieldsProvider"/>
    /// <seealso cref="IResourceFieldDefinition"/>
    /// <seealso cref="IResourceFieldStandardValue"/>
    /// <remarks>This interface is typically implemented by <see cref="ResourceAssignment"/>.</remarks>
    public interface IResourceFieldDefaultValueProvider {
        /// <summary>
        /// Returns the default standard value for the resource field at the given index, which is
        /// its position among the field definitions.
        /// </summary>
        IResourceFieldStandardValue GetDefaultResourceFieldValue(int index);
    }
}
