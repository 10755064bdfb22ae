using VALNOTEC.BelroTix.Data;
using VALNOTEC.Core.Collections;
using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Internal rate table element.
    /// </summary>
    internal interface ICoreResourceRateTableElement : IResourceRateTableElement, IIdProvider, IRateContainer, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, IRateProvider, IBTLPositionProvider, IRateInfoProvider, IRateTypeProvider, IRateCurrencyProvider, ICurrencyProvider, IEditableBurdenPoolProvider, IBurdenPoolProvider, IEffectiveDateProvider, IResourceClassProvider, IResourceFieldDefaultValueProvider
    {
        /// <summary>
        /// Returns the rate that applies to the given time frame.
        /// </summary>
        Rate GetRate(TimeFrame period);
    }
}
