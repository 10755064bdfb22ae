using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Data.Core;
using VALNOTEC.BelroTix.Model.Core.EntityModels;
using System.Data;
using System.Threading.Tasks;

namespace VALNOTEC.BelroTix.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    /// <summary>
    /// Binds a task's resource group assignments. The base definition also takes the derivative
    /// resource collection and item types that each group carries.
    /// </summary>
    internal sealed class ResourceGroupAssignmentManager :
        ResourceGroupAssignmentDefinition<Task, ResourceGroupAssignmentCollection, ResourceGroupAssignment, VALNOTEC.BelroTix.Data.Core.DTO.ResourceGroupAssignmentData, VALNOTEC.BelroTix.Model.Core.DataBuffers.ResourceGroupAssignmentDataBuffer, VALNOTEC.BelroTix.Model.Core.EditContexts.ResourceGroupAssignmentDefinitionEditContext<VALNOTEC.BelroTix.Model.Core.DataBuffers.ResourceGroupAssignmentDataBuffer>,
            ResourceGroupAssignmentDerivativeResourceCollection, ResourceGroupAssignmentDerivativeResource>.BMManager
    {
        /// <summary>
        /// Private constructor, so instances come only from the base type's own creation path.
        /// </summary>
        private ResourceGroupAssignmentManager() { }

        protected override ResourceGroupAssignmentCollection GetCollectionValue(Task parent)
        { return parent.resourceGroups; }
        protected override void SetCollectionValue(Task parent, ResourceGroupAssignmentCollection value)
        { parent.resourceGroups = value; }
    }
}
