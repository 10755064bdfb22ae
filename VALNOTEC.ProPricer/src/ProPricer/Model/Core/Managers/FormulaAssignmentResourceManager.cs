/*
 * Binds FormulaAssignmentResource items to their parent FormulaAssignment through its resources
 * field. The entity alias picks FormulaAssignmentResourceEditContext as the edit context, so edits
 * on these rows go through that type rather than a generic BOEditContext.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    using FormulaAssignmentResourceEntity = VALNOTEC.ProPricer.Model.Core.EntityModels.BusinessEntity<FormulaAssignment, FormulaAssignmentResourceCollection, FormulaAssignmentResource, VALNOTEC.ProPricer.Data.Core.DTO.FormulaAssignmentResourceData, VALNOTEC.ProPricer.Model.Core.DataBuffers.FormulaAssignmentResourceDataBuffer, VALNOTEC.ProPricer.Model.Core.EditContexts.FormulaAssignmentResourceEditContext>;

    internal sealed class FormulaAssignmentResourceManager:
        FormulaAssignmentResourceEntity.BMManager
    {
        private FormulaAssignmentResourceManager() { }

        protected override FormulaAssignmentResourceCollection GetCollectionValue(FormulaAssignment parent)
        { return parent.resources; }
        /// <summary>
        /// Assigning a new collection replaces the FormulaAssignment's reference; the old
        /// collection object is not touched here.
        /// </summary>
        protected override void SetCollectionValue(FormulaAssignment parent, FormulaAssignmentResourceCollection value)
        { parent.resources = value; }
    }
}
