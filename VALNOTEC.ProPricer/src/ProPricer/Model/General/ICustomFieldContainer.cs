namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to a custom field collection.</summary>
    public interface ICustomFieldContainer {
        /// <summary>The collection of custom fields for the corresponding object.</summary>
        CustomFieldCollection CustomFields { get; }
    }
}
