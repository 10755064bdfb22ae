/*
 * Holds a task's formula assignments and is read-only when the proposal has no direct rate table
 * or the task is a summary task.
 */
namespace VALNOTEC.ProPricer.Model
{
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

	public sealed class FormulaAssignmentCollection : UniqueNamedEntity<Task, FormulaAssignmentCollection, FormulaAssignment, FormulaAssignmentData, FormulaAssignmentDataBuffer, BOEditContext<FormulaAssignmentDataBuffer>>.BMCollection
	{
		private FormulaAssignmentCollection()
		{
		}

		protected override bool IsReadOnlyCore()
		{
			return ParentProposal.DirectRateTable == null || Parent.Type == TaskType.Summary;
		}
	}
}
