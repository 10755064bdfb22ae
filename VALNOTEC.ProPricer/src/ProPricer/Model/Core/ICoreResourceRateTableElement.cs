/*
 * Internal core contract for resource rate table elements, combining rate, currency, burden pool,
 * effective date and resource class provider contracts. Its own member, GetRate, returns the rate
 * for a given time frame.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreResourceRateTableElement : IResourceRateTableElement, IIdProvider, IRateContainer, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, IRateProvider, IBTLPositionProvider, IRateInfoProvider, IRateTypeProvider, IRateCurrencyProvider, ICurrencyProvider, IEditableBurdenPoolProvider, IBurdenPoolProvider, IEffectiveDateProvider, IResourceClassProvider, IResourceFieldDefaultValueProvider
    {
        Rate GetRate(TimeFrame period);
    }
}
