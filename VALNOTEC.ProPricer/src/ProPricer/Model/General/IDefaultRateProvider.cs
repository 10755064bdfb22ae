namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to a nullable default rate.</summary>
    /// <seealso cref="IEditableDefaultRateProvider"/>
    public interface IDefaultRateProvider {
        /// <summary>Defines the default rate for the corresponding object.</summary>
        /// <remarks>The unit for this value depends on the implementing type, but it is generally a currency amount per a given time unit defined by a timescale.</remarks>
        double? DefaultRate { get; }
    }
}
