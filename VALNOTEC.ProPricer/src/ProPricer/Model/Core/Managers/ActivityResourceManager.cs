/*
 * Binds ActivityResource items to their parent Activity through its resources field. The entity
 * alias picks BOSpreadEditContext as the edit context, not the plain BOEditContext most sibling
 * managers here use. The base reads and replaces Activity.resources through the getter and setter
 * overrides.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    using ActivityResourceEntity = VALNOTEC.ProPricer.Model.Core.EntityModels.BusinessEntity<Activity, ActivityResourceCollection, ActivityResource, VALNOTEC.ProPricer.Data.Core.DTO.ActivityResourceData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ActivityResourceDataBuffer, VALNOTEC.ProPricer.Model.Core.EditContexts.BOSpreadEditContext<ActivityResourceDataBuffer>>;

    internal sealed class ActivityResourceManager:
        ActivityResourceEntity.BMManager
    {
        /// <summary>
        /// Private, so no code outside this class can create it with new.
        /// </summary>
        private ActivityResourceManager() { }

        protected override ActivityResourceCollection GetCollectionValue(Activity parent)
        { return parent.resources; }
        protected override void SetCollectionValue(Activity parent, ActivityResourceCollection value)
        { parent.resources = value; }
    }
}
