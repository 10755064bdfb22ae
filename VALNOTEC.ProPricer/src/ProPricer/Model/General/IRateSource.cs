namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>
    /// An object whose rates come from a rate provider.
    /// </summary>
    public interface IRateSource {
        /// <summary>Represents the rate provider parent associated with the rate source object.</summary>
        /// <remarks>The parent rate provider should not be null.</remarks>
        IRateProvider Provider { get; }
    }
}
