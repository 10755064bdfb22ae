using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to a rate type.</summary>
    /// <seealso cref="IEditableRateTypeProvider"/>
    public interface IRateTypeProvider {
        /// <summary>Defines the backing rate type for the corresponding object.</summary>
        RateType RateType { get; }
    }
}
