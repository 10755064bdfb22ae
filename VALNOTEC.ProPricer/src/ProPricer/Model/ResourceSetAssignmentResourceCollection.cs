/*
 * Child collection of the resources under a resource set assignment, adding nothing to its base
 * collection except a private constructor, so it cannot be created with new outside the class.
 */
namespace VALNOTEC.ProPricer.Model
{
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;

	public sealed class ResourceSetAssignmentResourceCollection : ChildEntity<ResourceSetAssignment, ResourceSetAssignmentResourceCollection, ResourceSetAssignmentResource, ResourceSetAssignmentResourceData, ResourceSetAssignmentResourceDataBuffer, BOEditContext<ResourceSetAssignmentResourceDataBuffer>>.BMCollection
	{
		private ResourceSetAssignmentResourceCollection()
		{
		}
	}
}
