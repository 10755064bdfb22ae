/*
 * Binds the Activity entity set to its parent Task. The shared BMManager base reaches each Task's
 * activities collection through the two overrides below. A nested manager is exposed for the
 * resources under each activity.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    internal sealed class ActivityManager:
        BusinessEntity<Task, ActivityCollection, Activity, VALNOTEC.ProPricer.Data.Core.DTO.ActivityData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ActivityDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ActivityDataBuffer>>.BMManager
    {
        /// <summary>
        /// Backing slot for the resource sub-manager. It is handed to GetSubManager by reference,
        /// which lets the base helper assign it.
        /// </summary>
        private ActivityResourceManager resourceManager;
        private ActivityManager() { }

        protected override ActivityCollection GetCollectionValue(Task parent)
        { return parent.activities; }
        protected override void SetCollectionValue(Task parent, ActivityCollection value)
        { parent.activities = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ActivityResourceManager Resource { get { return GetSubManager(ref resourceManager); } }
    }
}
