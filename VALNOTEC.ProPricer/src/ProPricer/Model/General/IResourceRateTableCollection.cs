using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the interface of a filtered collection of rate tables.</summary>
    /// <seealso cref="IResourceRateTable"/>
    /// <seealso cref="ResourceRateTableCollection"/>
    /// <seealso cref="ResourceRateTableCollection{TTable}"/>
    /// <seealso cref="Library"/>
    public interface IResourceRateTableCollection<out TObject> : IRateTableCollection<TObject> where TObject : class, IResourceRateTable {
        /// <summary>
        /// Resource rate tables of one direct type within a single library.
        /// </summary>
        Library Parent { get; }

        DirectRateTableType Type { get; }
    }
}
