using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents a standard value for a value custom field definition.</summary>
    /// <seealso cref="ICustomFieldStandardValueList{TObject}"/>
    /// <seealso cref="CustomFieldStandardValue"/>
    /// <seealso cref="CustomFieldStandardValueList"/>
    /// <seealso cref="EntityId"/>
    /// <remarks>This type is unsupported, and must not be used.</remarks>
    public interface ICustomFieldStandardValue : IBusinessObject, IIdProvider, IEditableDescriptionProvider {
        /// <summary>Defines the parent definition that this element belongs to.</summary>
        ICustomFieldDefinition Parent { get; }

        /// <summary>Defines the parent collection that this object belongs to.</summary>
        ICustomFieldStandardValueList<ICustomFieldStandardValue> ParentCollection { get; }

        /// <summary>Defines the actual value for this element.</summary>
        string Value { get; set; }

        /// <summary>Defines a value indicating whether this element is the default element for the implied list.</summary>
        bool IsDefault { get; set; }
    }
}
