/*
 * Resource group buffer whose only own state is an AccessTagSet. It is exposed by reference
 * through IAccessTagTargetDataBuffer, so callers work on the field itself rather than on a copy.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ResourceGroupDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer
	{
		internal AccessTagSet AccessTagSet;

		ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet
		{
			get
			{
				return ref this.AccessTagSet;
			}
		}

		private ResourceGroupDataBuffer()
		{
		}
	}
}
