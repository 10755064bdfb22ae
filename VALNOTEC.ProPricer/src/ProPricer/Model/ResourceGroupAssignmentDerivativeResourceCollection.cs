/*
 * Concrete collection type for resource group assignment derivative resources; all behaviour comes
 * from the generated definition's collection base.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	using BMCollection = VALNOTEC.ProPricer.Model.ResourceGroupAssignmentDerivativeResourceCollection;
	using BOSpreadEditContext = Core.EditContexts.BOSpreadEditContext<Core.DataBuffers.ResourceGroupAssignmentDataBuffer.DerivativeResource>;

	public sealed class ResourceGroupAssignmentDerivativeResourceCollection :
		Core.EntityModels.ResourceGroupAssignmentDerivativeResourceDefinition<
			ResourceGroupAssignment, ResourceGroupAssignmentDerivativeResourceCollection, ResourceGroupAssignmentDerivativeResource,
			ResourceGroupAssignmentData.DerivativeResource, ResourceGroupAssignmentDataBuffer.DerivativeResource, BOSpreadEditContext>.BMCollection
	{
		/// <summary>
		/// The constructor is private, so instances are not created with new from outside the
		/// class.
		/// </summary>
		private ResourceGroupAssignmentDerivativeResourceCollection()
		{
		}
	}
}
