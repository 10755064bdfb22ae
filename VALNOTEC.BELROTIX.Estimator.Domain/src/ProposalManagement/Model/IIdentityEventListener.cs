/*
 * Callback contract told about changes to a resource, indirect pool, rate band, accounting
 * calendar, resource field or local field. Each callback receives the new and the previous value.
 * Every callback except the accounting calendar one also takes an optional source id that defaults
 * to null.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IIdentityEventListener
    {
        void OnResourceChanged(ResourceInfo value, ResourceInfo previous, EntityId sourceId = null);

        void OnIndirectPoolChanged(IndirectPoolInfo value, IndirectPoolInfo previous, EntityId sourceId = null);

        void OnRateBandChanged(RateBandInfo value, RateBandInfo previous, EntityId sourceId = null);

        void OnAccountingCalendarChanged(AccountingCalendarInfo value, AccountingCalendarInfo previous);

        void OnResourceFieldChanged(ResourceFieldInfo value, ResourceFieldInfo previous, EntityId sourceId = null);

        void OnLocalFieldChanged(LocalResourceFieldInfo value, LocalResourceFieldInfo previous, EntityId sourceId = null);
    }
}
