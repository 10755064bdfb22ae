namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// The services of the data provider a server context offers: its commands, plus every typed
    /// entity provider (set, multi-set, data, info, parent info) it implements. A business
    /// entity manager tests this interface to learn which pulls its entity type supports.
    /// </summary>
    internal interface IDataProviderServices : IDataProvider
    {
    }
}
