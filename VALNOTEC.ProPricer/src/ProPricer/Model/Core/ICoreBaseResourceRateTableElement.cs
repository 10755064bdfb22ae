/*
 * Internal contract for base resource rate table elements. It extends the core resource rate
 * element contract, repeating that contract's inherited interfaces, and adds
 * CanDisableMultiCurrency, which reports whether multi-currency may be turned off for this
 * element.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreBaseResourceRateTableElement : ICoreResourceRateTableElement, IResourceRateTableElement, IIdProvider, IRateContainer, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, IRateProvider, IBTLPositionProvider, IRateInfoProvider, IRateTypeProvider, IRateCurrencyProvider, ICurrencyProvider, IEditableBurdenPoolProvider, IBurdenPoolProvider, IEffectiveDateProvider, IResourceClassProvider, IResourceFieldDefaultValueProvider
    {
        bool CanDisableMultiCurrency();
    }
}
