using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the server-side representation of a custom field definition.</summary>
    /// <seealso cref="ICustomFieldDefinitionCollection{TObject}"/>
    /// <seealso cref="CustomFieldDefinition"/>
    /// <seealso cref="CustomFieldDefinitionCollection"/>
    /// <seealso cref="EntityId"/>
    /// <seealso cref="CustomFieldType"/>
    /// <seealso cref="CustomFieldDataType"/>
    public interface ICustomFieldDefinition : ICustomFieldDefinitionComponent, IBusinessObject, IIdProvider, IEditableNameProvider, IPositionProvider {
        /// <summary>Defines the parent collection that this field definition belongs to.</summary>
        ICustomFieldDefinitionCollection<ICustomFieldDefinition> ParentCollection { get; }

        /// <summary>Defines the data type of the current custom field definition.</summary>
        CustomFieldDataType DataType { get; set; }

        /// <summary>Defines the maximum length that a custom field can approach in this custom field definition.</summary>
        byte MaxLength { get; set; }

        /// <summary>Defines the number of decimals for this custom field definition if this definition is for numeric values.</summary>
        byte Decimals { get; set; }

        /// <summary>Defines the value indicating whether this custom field definition will add an auto-incremental entry in the list.</summary>
        bool AddToList { get; set; }

        /// <summary>Defines the value indicating whether this custom field definition will ask the user to add a new custom field while creating an object.</summary>
        bool PromptToAdd { get; set; }

        /// <summary>Defines the default value for the current custom field definition.</summary>
        ICustomFieldStandardValue DefaultValue { get; set; }

        /// <summary>Defines the value list for the current custom field definition.</summary>
        ICustomFieldStandardValueList<ICustomFieldStandardValue> ValueList { get; }
    }
}
