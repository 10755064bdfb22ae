using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides spread container behavior.
    /// </summary>
    public interface ISpreadContainer : ICoreObject, ISecureComponent, ITimescaledConstrainingPeriodProvider
    {
        /// <summary>
        /// Gets spread information.
        /// </summary>
        SpreadInfo Spread { get; }
    }
}
