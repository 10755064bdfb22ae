/*
 * Holds a phase's name and optional start date.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class PhaseDataBuffer : BODataBuffer
	{
		#region Fields

		internal string Name;
		internal TimeFrame? StartDate;

		#endregion

		#region Constructor

		private PhaseDataBuffer()
		{
		}

		#endregion
	}
}
