using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to an editable rate type.</summary>
    /// <seealso cref="IRateTypeProvider"/>
    public interface IEditableRateTypeProvider : IRateTypeProvider {
        /// <summary>Defines the backing rate type for the corresponding object.</summary>
        new RateType RateType { get; set; }
    }
}
