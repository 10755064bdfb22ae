/*
 * Manages ResourceSetAssignment entities under a Task as a tree. Sets hang off the Task's
 * resourceSets collection, and each set also carries its own resourceSets collection. The base is
 * told the manager is hierarchical, reads each record's parent set id through GetParentItemId, and
 * reaches child collections through the sub-collection overrides.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using System.Data;
using System.Threading.Tasks;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    using ResourceSetAssignmentData = VALNOTEC.ProPricer.Data.Core.DTO.ResourceSetAssignmentData;
    using ResourceSetAssignmentEntity =
        BusinessEntity<Task, ResourceSetAssignmentCollection, ResourceSetAssignment, VALNOTEC.ProPricer.Data.Core.DTO.ResourceSetAssignmentData, DataBuffers.ResourceSetAssignmentDataBuffer, ResourceSetAssignmentEditContext>;

    internal sealed class ResourceSetAssignmentManager:
        ResourceSetAssignmentEntity.BMManager
    {
        private ResourceSetAssignmentManager() { }

        protected override ResourceSetAssignmentCollection GetCollectionValue(Task parent)
        { return parent.resourceSets; }
        protected override void SetCollectionValue(Task parent, ResourceSetAssignmentCollection value)
        { parent.resourceSets = value; }
        
        internal override bool IsHierarchicalEntityManager { get { return true; } }
        
        /// <summary>
        /// Returns ParentResourceSetId unchanged, null included, since the return type is nullable.
        /// </summary>
        protected override EntityId? GetParentItemId(ResourceSetAssignmentData data)
        { return data.ParentResourceSetId; }

        /// <summary>
        /// The item's own resourceSets field is the same collection type as the Task's, which lets
        /// sets nest inside sets.
        /// </summary>
        protected override ResourceSetAssignmentCollection GetSubCollectionValue(ResourceSetAssignment item)
        { return item.resourceSets; }
        protected override void SetSubCollectionValue(ResourceSetAssignment item, ResourceSetAssignmentCollection value)
        { item.resourceSets = value; }
    }
}
