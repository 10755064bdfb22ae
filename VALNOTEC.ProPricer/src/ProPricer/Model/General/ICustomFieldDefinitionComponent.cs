using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the server-side representation of a component of a custom field definition.</summary>
    /// <seealso cref="ICustomFieldDefinitionCollection{TObject}"/>
    /// <seealso cref="ICustomFieldDefinition"/>
    /// <seealso cref="CustomFieldDefinition"/>
    /// <seealso cref="CustomFieldDefinitionCollection"/>
    /// <seealso cref="EntityId"/>
    /// <seealso cref="CustomFieldType"/>
    /// <seealso cref="CustomFieldDataType"/>
    public interface ICustomFieldDefinitionComponent : ICoreComponent, ITrackableComponent, ISecureComponent {
        /// <summary>Defines the type for the current definition component.</summary>
        /// <remarks>The intended value for this property depends on the implementing type, but it will generally be one of
        /// these two values: <list type="bullet">
        /// <item>Value <see cref="CustomFieldType.Object"/> indicates that the component is for object regular custom field definitions.</item>
        /// <item>Value <see cref="CustomFieldType.Value"/> indicates that the component is for value (enumerated) custom field definitions.</item>
        /// </list></remarks>
        CustomFieldType Type { get; }
    }
}
