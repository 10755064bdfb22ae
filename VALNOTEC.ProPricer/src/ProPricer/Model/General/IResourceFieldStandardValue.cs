using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents a standard value for a value resource field definition.</summary>
    /// <seealso cref="IResourceFieldStandardValueList{TObject}"/>
    /// <seealso cref="ResourceFieldStandardValue"/>
    /// <seealso cref="ResourceFieldStandardValueList"/>
    /// <seealso cref="EntityId"/>
    /// <remarks>This type is unsupported, and must not be used.</remarks>
    public interface IResourceFieldStandardValue : IBusinessObject, IIdProvider, IEditableDescriptionProvider, IResourceInfoValue {
        /// <summary>Defines the parent definition that this element belongs to.</summary>
        IResourceFieldDefinition Parent { get; }

        /// <summary>Defines the parent collection that this object belongs to.</summary>
        IResourceFieldStandardValueList<IResourceFieldStandardValue> ParentCollection { get; }

        /// <summary>Defines the value for this element.</summary>
        new object Value { get; set; }

        /// <summary>Defines the text value for this element.</summary>
        new string TextValue { get; set; }

        /// <summary>Defines the numeric value for this element.</summary>
        new double NumericValue { get; set; }

        /// <summary>Defines a value indicating whether this element is the default element for the implied list.</summary>
        bool IsDefault { get; set; }
    }
}
