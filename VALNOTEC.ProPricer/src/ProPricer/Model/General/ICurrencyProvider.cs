namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to a currency.</summary>
    public interface ICurrencyProvider {
        /// <summary>The currency for the corresponding object.</summary>
        Currency Currency { get; }
    }
}
