using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    ///     Provides selection bahavior.
    /// </summary>
    public interface ISelectionCollection<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, ISelection
    {
        /// <summary>
        /// Finds an item corresponding to the given <paramref name="id"/>.
        /// </summary>
        /// <param name="id">The entity identifier.</param>
        TObject Find(EntityId id);

        /// <summary>
        /// Finds an item corresponding to the given unique <paramref name="name"/> value.
        /// </summary>
        /// <param name="name">The element name.</param>
        TObject Find(string name);
    }
}
