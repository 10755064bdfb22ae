namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents a currency provider for an object that may define a non-default currency.</summary>
    public interface IRateCurrencyProvider : ICurrencyProvider {
        /// <summary>The currency in use by the current object.</summary>
        /// <remarks>Depending on the implementation of the current object, this property may be dependent on other objects; which is the case of an object that does not have a bound currency.</remarks>
        Currency RateCurrency { get; }

        /// <summary>The default currency for the current object.</summary>
        /// <remarks>Depending on the implementation of the current object, this property may be dependent on other objects; which is the case of an object that does not have a bound currency.</remarks>
        Currency DefaultCurrency { get; }
    }
}
