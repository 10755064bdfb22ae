/*
 * Typed collection of MaterialAssignmentAssociatedCost items under a MaterialAssignment, built on
 * the generic UniqueNamedEntity base with a BOSpreadEditContext. It adds only a private
 * constructor, so all behavior comes from that base.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class MaterialAssignmentAssociatedCostCollection : UniqueNamedEntity<MaterialAssignment, MaterialAssignmentAssociatedCostCollection, MaterialAssignmentAssociatedCost, MaterialAssignmentAssociatedCostData, MaterialAssignmentAssociatedCostDataBuffer, BOSpreadEditContext<MaterialAssignmentAssociatedCostDataBuffer>>.BMCollection
	{
		private MaterialAssignmentAssociatedCostCollection()
		{
		}
	}
}
