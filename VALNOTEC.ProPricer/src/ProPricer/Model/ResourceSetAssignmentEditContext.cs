/*
 * Spread edit context for resource set assignments that adds one internal ProcessElements flag,
 * which starts out true.
 */
namespace VALNOTEC.ProPricer.Model
{
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EditContexts;

	public class ResourceSetAssignmentEditContext : BOSpreadEditContext<ResourceSetAssignmentDataBuffer>
	{
		internal bool ProcessElements = true;

		public ResourceSetAssignmentEditContext()
		{
		}
	}
}
