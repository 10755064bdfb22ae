using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents a rate table optimized to hold monetary values and allows group elements (alternatively known as resources).</summary>
    /// <seealso cref="ResourceRateTable"/>
    public interface IResourceRateTable : IRateTable, ICurrencyProvider, INameProvider, IDescriptionProvider {
        /// <summary>Defines the sub-type of this object instance.</summary>
        DirectRateTableType Type { get; }

        /// <summary>
        /// The library that owns this table. The parent collection is redeclared with its typed
        /// element.
        /// </summary>
        Library Parent { get; }
        new IResourceRateTableCollection<IResourceRateTable> ParentCollection { get; }

        BurdenRateTable BurdenRateTable { get; }
        bool MultiCurrency {
            get;
        }

        /// <summary>
        /// The table this one is derived from, if any. IsBaseOf and IsBasedOn test that
        /// relationship in each direction.
        /// </summary>
        IResourceRateTable BaseRateTable { get; }

        IResourceRateTableElementCollection<IResourceRateTableElement> Elements { get; }

        bool IsBaseOf(IResourceRateTable other);
        bool IsBasedOn(IResourceRateTable other);

        /// <summary>
        /// Returns the distinct burden pools and resource classes used by the elements of this
        /// table.
        /// </summary>
        SetBuffer<BurdenPool> GetUsedBurdenPools();
        SetBuffer<ResourceClass> GetUsedResourceClasses();
    }
}
