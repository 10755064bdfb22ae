namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents the interface for a collection of rate tables.</summary>
    /// <seealso cref="RateTableCollection"/>
    /// <seealso cref="IRateTable"/>
    public interface IRateTableCollection<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, IRateTable {
        /// <summary>Retrieves the rate table with the given unique name.</summary>
        /// <param name="name">The name of the rate table to find.</param>
        /// <returns>The rate table with the specified name found, if any; null otherwise.</returns>
        /// <remarks>This method uses the current filter in the collection.</remarks>
        TObject Find(string name);
    }
}
