/*
 * Internal resource assignment contract that also provides task info and receives cost info
 * changes through a change context.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreResourceAssignment : IResourceAssignment, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, ITaskInfoProvider
    {
        void OnCostInfoChanged(CostInfoChangeContext changeContext);
    }
}
