using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides summary field standard-value behavior.
    /// </summary>
    public interface ISummaryFieldStandardValue : IBusinessObject, IEditableDescriptionProvider, IIdProvider
    {
        /// <summary>
        /// Gets summary field definition that owns this item.
        /// </summary>
        ISummaryFieldDefinition Parent { get; }

        /// <summary>
        /// Gets the collection that owns this object.
        /// </summary>
        ISummaryFieldStandardValueList<ISummaryFieldStandardValue> ParentCollection { get; }

        /// <summary>
        /// Gets the description of this item.
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// Gets the flag indicating whether this item is default value for this summary.
        /// </summary>
        bool IsDefault { get; set; }
    }
}
