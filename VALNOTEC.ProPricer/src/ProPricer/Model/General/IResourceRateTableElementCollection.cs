namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides rate element collections bahavior.
    /// </summary>
    public interface IResourceRateTableElementCollection<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, IResourceRateTableElement
    {
        /// <summary>
        /// Gets rate table that contains this collection.
        /// </summary>
        IResourceRateTable Parent { get; }

        #region Collection specific methods.

        /// <summary>
        /// Finds an item corresponding to the given <paramref name="resource"/> object.
        /// </summary>
        /// <param name="resource">The Resource object used to find the correspondig item.</param>
        TObject Find(Resource resource);
        #endregion
    }
}
