using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to a rate band.</summary>
    /// <seealso cref="IEditableRateBandProvider"/>
    public interface IRateBandProvider {
        /// <summary>Defines the backing and rate band for the corresponding object.</summary>
        RateBand RateBand { get; }
    }
}
