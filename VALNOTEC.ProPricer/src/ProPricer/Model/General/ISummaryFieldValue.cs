using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides summary field value behavior.
    /// </summary>
    public interface ISummaryFieldValue : IBusinessObject, IIdProvider, VALNOTEC.Core.IValueProvider<string>, IDescriptionProvider
    {
        /// <summary>
        /// Gets the collection that owns this object.
        /// </summary>
        ISummaryFieldValueList<ISummaryFieldValue> ParentCollection { get; }
    }
}
