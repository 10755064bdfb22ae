using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the server-side representation of a resource field definition.</summary>
    /// <seealso cref="IResourceFieldDefinitionCollection{TObject}"/>
    /// <seealso cref="ResourceFieldDefinition"/>
    /// <seealso cref="ResourceFieldDefinitionCollection"/>
    /// <seealso cref="EntityId"/>
    /// <seealso cref="ResourceFieldDataType"/>
    public interface IResourceFieldDefinition : IBusinessObject, IIdProvider, IEditableNameProvider, IPositionProvider {
        /// <summary>Defines the parent collection that this field definition belongs to.</summary>
        IResourceFieldDefinitionCollection<IResourceFieldDefinition> ParentCollection { get; }

        /// <summary>Defines the data type of the current object.</summary>
        ResourceFieldDataType DataType { get; set; }

        /// <summary>Defines the maximum length that a resource field can take in this resource field definition.</summary>
        byte MaxLength { get; set; }

        /// <summary>Defines the number of decimals for this resource field definition if this definition is for numeric values.</summary>
        byte Decimals { get; set; }

        /// <summary>Defines the value indicating whether this resource field definition will add an auto-incremental entry in the list.</summary>
        bool AddToList { get; set; }

        /// <summary>Defines the value indicating whether this resource field definition will ask the user to add a new resource field while creating an object.</summary>
        bool PromptToAdd { get; set; }

        /// <summary>Defines the default value for the current resource field definition.</summary>
        IResourceFieldStandardValue DefaultValue { get; set; }

        /// <summary>Defines the value list for the current resource field definition.</summary>
        IResourceFieldStandardValueList<IResourceFieldStandardValue> ValueList { get; }
    }
}
