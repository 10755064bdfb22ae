namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Provides access to an editable nullable default rate.</summary>
    /// <seealso cref="IDefaultRateProvider"/>
    public interface IEditableDefaultRateProvider : IDefaultRateProvider {
        /// <summary>Defines the default rate for the corresponding object.</summary>
        /// <remarks>The unit for this value depends on the implementing type, but it is generally a currency amount per a given time unit defined by a timescale.</remarks>
        new double? DefaultRate { get; set; }
    }
}
