/*
 * Holds the TravelAssignment items of a Task, edited through a spread edit context.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class TravelAssignmentCollection : UniqueNamedEntity<Task, TravelAssignmentCollection, TravelAssignment, TravelAssignmentData, TravelAssignmentDataBuffer, BOSpreadEditContext<TravelAssignmentDataBuffer>>.BMCollection
	{
		private TravelAssignmentCollection() { }
		/// <summary>
		/// The collection is read-only when the parent proposal has no direct rate table or the
		/// parent task is a summary task; either condition alone is enough.
		/// </summary>
		protected override bool IsReadOnlyCore() { return ParentProposal.DirectRateTable == null || Parent.Type == TaskType.Summary; }
	}
}
