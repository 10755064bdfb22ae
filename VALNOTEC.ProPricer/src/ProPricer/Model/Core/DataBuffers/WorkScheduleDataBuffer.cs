/*
 * Holds a work schedule's standard data plus an access tag set that is exposed by reference
 * through the interface.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class WorkScheduleDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer
	{
		#region Fields

		internal AccessTagSet AccessTagSet;
		#endregion

		#region Constructor

		private WorkScheduleDataBuffer()
		{
		}

		#endregion

		#region Properties

		ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet
		{
			get
			{
				return ref AccessTagSet;
			}
		}

		#endregion
	}
}
