using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides libraries bahavior.
    /// </summary>
    public interface ISummaryFieldDefinitionList<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, ISummaryFieldDefinition
    {
        /// <summary>
        /// Implements the index of operator.
        /// </summary>
        TObject this[int index] { get; }

        /// <summary>
        /// Finds an item corresponding to the given <paramref name="id"/>.
        /// </summary>
        /// <param name="id">The entity identifier.</param>
        TObject Find(EntityId id);

        /// <summary>
        /// Finds an item corresponding to the given unique name of an element.
        /// </summary>
        /// <param name="name">The element name.</param>
        TObject Find(string name);

        /// <summary>
        /// Updates the order of the items using the given position provider.
        /// </summary>
        /// <param name="provider">The delegate returning the position of an item.</param>
        void UpdateOrder(System.Func<TObject, int> provider);
    }
}
