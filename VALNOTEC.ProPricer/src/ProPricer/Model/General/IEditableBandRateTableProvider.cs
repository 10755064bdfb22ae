using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to an editable band rate table.</summary>
    /// <seealso cref="IBandRateTableProvider"/>
    public interface IEditableBandRateTableProvider : IBandRateTableProvider {
        /// <summary>Defines the backing rate table for the corresponding object.</summary>
        new BandRateTable BandRateTable { get; set; }
    }
}
