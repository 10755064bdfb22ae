using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    #region Type: IStandardRateProvider

    /// <summary>
    /// Represents an object to provide standard rates.
    /// </summary>
    public interface IStandardRateProvider
    {
        /// <summary>
        /// Gets standard rate definition for this element.
        /// </summary>
        StandardRateDefinition StandardRates { get; }
    }

    #endregion
}
