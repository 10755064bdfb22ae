using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Data.Core;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;
using System.Data;

namespace VALNOTEC.BelroTix.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    using FormulaAssignmentResourceEntity = VALNOTEC.BelroTix.Model.Core.EntityModels.BusinessEntity<FormulaAssignment, FormulaAssignmentResourceCollection, FormulaAssignmentResource, VALNOTEC.BelroTix.Data.Core.DTO.FormulaAssignmentResourceData, VALNOTEC.BelroTix.Model.Core.DataBuffers.FormulaAssignmentResourceDataBuffer, VALNOTEC.BelroTix.Model.Core.EditContexts.FormulaAssignmentResourceEditContext>;

    /// <summary>
    /// Binds the resource collection held by each formula assignment. Its parent is a
    /// FormulaAssignment, not a task.
    /// </summary>
    internal sealed class FormulaAssignmentResourceManager:
        FormulaAssignmentResourceEntity.BMManager
    {
        /// <summary>
        /// Private constructor, so instances come only from the base type's own creation path.
        /// </summary>
        private FormulaAssignmentResourceManager() { }

        /// <summary>
        /// The collection lives on the formula, so each formula keeps its own resources.
        /// </summary>
        protected override FormulaAssignmentResourceCollection GetCollectionValue(FormulaAssignment parent)
        { return parent.resources; }
        protected override void SetCollectionValue(FormulaAssignment parent, FormulaAssignmentResourceCollection value)
        { parent.resources = value; }
    }
}
