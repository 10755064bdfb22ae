/*
 * Holds a burden pool's access tag set, returned by reference through IAccessTagTargetDataBuffer
 * so that tag edits write this field directly.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class BurdenPoolDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer
	{
		internal AccessTagSet AccessTagSet;

		ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet => ref AccessTagSet;

		private BurdenPoolDataBuffer() { }
	}
}
