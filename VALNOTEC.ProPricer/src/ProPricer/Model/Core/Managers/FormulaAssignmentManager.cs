/*
 * Binds FormulaAssignment entities to their parent Task through the formulas collection. Two
 * nested managers hang off it: one for the resources of each assignment and one for its
 * justification notes. Both are reached through properties that pass their backing field by
 * reference to GetSubManager.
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
    
    internal sealed class FormulaAssignmentManager:
        BusinessEntity<Task, FormulaAssignmentCollection, FormulaAssignment, VALNOTEC.ProPricer.Data.Core.DTO.FormulaAssignmentData, VALNOTEC.ProPricer.Model.Core.DataBuffers.FormulaAssignmentDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.FormulaAssignmentDataBuffer>>.BMManager
    {
        private FormulaAssignmentResourceManager resourceManager;
        private FormulaAssignmentJustificationManager justificationManager;
        private FormulaAssignmentManager() { }

        protected override FormulaAssignmentCollection GetCollectionValue(Task parent)
        { return parent.formulas; }
        protected override void SetCollectionValue(Task parent, FormulaAssignmentCollection value)
        { parent.formulas = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FormulaAssignmentResourceManager Resource { [DebuggerStepThrough] get { return GetSubManager(ref resourceManager); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FormulaAssignmentJustificationManager Justification { get { return GetSubManager(ref justificationManager); } }
    }
}
