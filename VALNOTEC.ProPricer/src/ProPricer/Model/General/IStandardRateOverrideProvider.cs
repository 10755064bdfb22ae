using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    #region Type: IStandardRateOverrideProvider

    /// <summary>
    /// Represents an object to provide overriden standard rates.
    /// </summary>
    public interface IStandardRateOverrideProvider
    {
        /// <summary>
        /// Gets standard rate definition for this element.
        /// </summary>
        StandardRateOverrideDefinition StandardRates { get; }
    }

    #endregion
}
