using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides resource spread container behavior.
    /// </summary>
    public interface IResourceSpreadContainer : ISpreadContainer
    {
        /// <summary>
        /// Gets the type of rate this element belongs to.
        /// </summary>
        RateType RateType { get; }

        /// <summary>
        /// Gets spread information for <see cref="Amount"/> component.
        /// </summary>
        ResourceSpreadInfo Spread { get; }

        /// <summary>
        /// Gets spread information for <see cref="Units"/> component.
        /// </summary>
        ResourceSpreadInfo UnitsSpread { get; }

        /// <summary>
        /// Gets spread information for <see cref="EquivalentHeads"/> component.
        /// </summary>
        ResourceSpreadInfo EquivalentHeadsSpread { get; }
    }
}
