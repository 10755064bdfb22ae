using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents a rate table optimized to hold a copy (and any number of changes) to a resource rate table of any given time period.</summary>
    /// <remarks>The main difference tables of this type and its parent type <see cref="IResourceRateTable"/> is that the reference to the base rate table is not read only in this type.</remarks>
    public interface IDerivedResourceRateTable : IResourceRateTable {
        /// <summary>Defines the base rate in reference in the current rate table, if any.</summary>
        new IResourceRateTable BaseRateTable { get; set; }
    }
}
