/*
 * Contract reporting where an entity of a given component type is used; the proposal id is
 * nullable, so a proposal need not be given.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal interface IObjectUsageInfoProvider
    {
        DataContainer<ObjectUsageAreaInfo> GetUsageInfo(CoreComponentType type, EntityId id, EntityId? proposalId);
    }
}
