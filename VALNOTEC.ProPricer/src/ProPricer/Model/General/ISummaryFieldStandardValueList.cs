using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides summary field definition standard-value list bahavior.
    /// </summary>
    public interface ISummaryFieldStandardValueList<out TObject> : ISummaryFieldValueList<TObject> where TObject : class, ISummaryFieldStandardValue
    {
        /// <summary>
        /// Gets summary field definition that contains this collection.
        /// </summary>
        ISummaryFieldDefinition Parent { get; }
    }
}
