/*
 * Connects ResourceGroupAssignment entities to their parent Task through the resourceGroups field.
 * Its base is ResourceGroupAssignmentDefinition rather than BusinessEntity. That base takes two
 * extra type arguments, for a collection of derivative resources and its item type, plus
 * ResourceGroupAssignmentDefinitionEditContext as the edit context.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using System.Data;
using System.Threading.Tasks;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    internal sealed class ResourceGroupAssignmentManager :
        ResourceGroupAssignmentDefinition<Task, ResourceGroupAssignmentCollection, ResourceGroupAssignment, VALNOTEC.ProPricer.Data.Core.DTO.ResourceGroupAssignmentData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceGroupAssignmentDataBuffer, VALNOTEC.ProPricer.Model.Core.EditContexts.ResourceGroupAssignmentDefinitionEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceGroupAssignmentDataBuffer>,
            ResourceGroupAssignmentDerivativeResourceCollection, ResourceGroupAssignmentDerivativeResource>.BMManager
    {
        /// <summary>
        /// Private constructor keeps outside code from creating it with new.
        /// </summary>
        private ResourceGroupAssignmentManager() { }

        protected override ResourceGroupAssignmentCollection GetCollectionValue(Task parent)
        { return parent.resourceGroups; }
        protected override void SetCollectionValue(Task parent, ResourceGroupAssignmentCollection value)
        { parent.resourceGroups = value; }
    }
}
