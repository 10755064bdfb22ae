using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides summary field value list bahavior.
    /// </summary>
    public interface ISummaryFieldValueList<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, IBusinessObject
    {
        /// <summary>
        /// Finds an item corresponding to the given <paramref name="id"/>.
        /// </summary>
        /// <param name="id">The entity identifier.</param>
        TObject Find(EntityId id);

        /// <summary>
        /// Finds an item corresponding to the given <paramref name="value"/>.
        /// </summary>
        /// <param name="value">The summary field value.</param>
        TObject Find(string value);
    }
}
