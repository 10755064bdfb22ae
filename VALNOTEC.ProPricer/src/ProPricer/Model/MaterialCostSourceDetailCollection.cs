/*
 * Holds the cost details that belong to one material cost source; all its behaviour comes from the
 * generic child-entity collection base, which this class only closes over its types.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Stores a collection of <see cref="MaterialCostSourceDetail"/> objects.
	/// </summary>
	public sealed class MaterialCostSourceDetailCollection : Core.EntityModels.ChildEntity<IMaterialCostSource, MaterialCostSourceDetailCollection, MaterialCostSourceDetail, Data.Core.DTO.MaterialCostSourceData.CostDetail, Core.DataBuffers.MaterialCostSourceDetailDataBuffer, Core.BOEditContext<Core.DataBuffers.MaterialCostSourceDetailDataBuffer>>.BMCollection
	{
		/// <summary>
		/// Private, so code outside this class cannot create a collection with new.
		/// </summary>
		private MaterialCostSourceDetailCollection()
		{
		}
	}
}
