/*
 * Internal contract for derived resource rate table elements. It lists the same resource rate
 * interfaces as the base element, built on the public derived element interface. It does not
 * extend ICoreResourceRateTableElement, so it does not include GetRate. It adds
 * CanChangeBaseTable, which checks whether another rate table may become its base.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreDerivedResourceRateTableElement : IDerivedResourceRateTableElement, IResourceRateTableElement, IIdProvider, IRateContainer, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, IRateProvider, IBTLPositionProvider, IRateInfoProvider, IRateTypeProvider, IRateCurrencyProvider, ICurrencyProvider, IEditableBurdenPoolProvider, IBurdenPoolProvider, IEffectiveDateProvider, IResourceClassProvider, IResourceFieldDefaultValueProvider
    {
        bool CanChangeBaseTable(IResourceRateTable newTable);
    }
}
