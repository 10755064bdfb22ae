using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to an editable rate band.</summary>
    /// <seealso cref="IRateBandProvider"/>
    public interface IEditableRateBandProvider : IRateBandProvider {
        /// <summary>Defines the backing rate band for the corresponding object.</summary>
        new RateBand RateBand { get; set; }
    }
}
