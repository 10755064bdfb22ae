/*
 * Manages the costs attached to each material assignment by binding the generic business-entity
 * manager to the assignment's associatedCosts field, with a BOSpreadEditContext for edits.
 * MaterialAssignmentManager registers this manager's loader on the same load context as its own,
 * so costs are built together with the assignment tree.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0026 : MaterialAssignmentAssociatedCost を扱う BO#0026 のエンティティを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class MaterialAssignmentAssociatedCostManager : EntityModels.BusinessEntity<
		MaterialAssignment,
		MaterialAssignmentAssociatedCostCollection,
		MaterialAssignmentAssociatedCost,
		MaterialAssignmentAssociatedCostData,
		MaterialAssignmentAssociatedCostDataBuffer,
		BOSpreadEditContext<MaterialAssignmentAssociatedCostDataBuffer>
	>.BMManager
	{
		private MaterialAssignmentAssociatedCostManager() { }

		/// <summary>
		/// Costs are held per material assignment in its associatedCosts field.
		/// </summary>
		protected override MaterialAssignmentAssociatedCostCollection GetCollectionValue(MaterialAssignment parent) => parent.associatedCosts;
		/// <summary>
		/// Lets the base manager replace the assignment's whole cost collection.
		/// </summary>
		protected override void SetCollectionValue(MaterialAssignment parent, MaterialAssignmentAssociatedCostCollection value) => parent.associatedCosts = value;
	}
}
