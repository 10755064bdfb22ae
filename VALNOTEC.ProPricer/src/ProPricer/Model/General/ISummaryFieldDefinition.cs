using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides summary field definition behavior.
    /// </summary>
    public interface ISummaryFieldDefinition : IBusinessObject, IIdProvider, IEditableNameProvider, IPositionProvider
    {
        /// <summary>
        /// Gets the collection that owns this object.
        /// </summary>
        ISummaryFieldDefinitionList<ISummaryFieldDefinition> ParentCollection { get; }

        /// <summary>
        /// Gets the summary field type.
        /// </summary>
        SummaryFieldDataType DataType { get; set; }

        /// <summary>
        /// Gets the maximum length of a summary-field definition..
        /// </summary>
        byte MaxLength { get; set; }

        /// <summary>
        /// Gets the list sort-type.
        /// </summary>
        SummaryFieldSortType SortType { get; set; }

        /// <summary>
        /// Gets flag indicating whether this item required for saving or not.
        /// </summary>
        bool Required { get; set; }

        /// <summary>
        /// Gets a flag indicating whether this field can be added to list.
        /// </summary>
        bool AddToList { get; set; }

        /// <summary>
        /// Gets a flag indicating whether to ask before adding to list or not, when this is false then the field will be added without confirmation when the end-user modify the field value.
        /// </summary>
        bool PromptToAdd { get; set; }

        /// <summary>
        /// Gets the default value of this definition.
        /// </summary>
        ISummaryFieldStandardValue DefaultValue { get; set; }

        /// <summary>
        /// Gets the list of standard values for this definition.
        /// </summary>
        ISummaryFieldStandardValueList<ISummaryFieldStandardValue> ValueList { get; }
    }
}
