namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Lets the caller choose between batch loading material cost sources and loading a single
    /// item.
    /// </summary>
    public interface IMaterialCostSourceCollectionLoadHandler
    {
        /// <summary>
        /// Determines if the batch loader should be used or force a single load.
        /// </summary>
        /// <returns>True to 'prefer' the batch loader, false to force batch loader to load one item.</returns>
        bool PreferBatchLoad();
    }
}
