/*
 * Collection type that holds WorkSchedule entities under a Library; it is built on the
 * UniqueNamedEntity collection base and has only a private constructor.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class WorkScheduleLibrary : UniqueNamedEntity<Library, WorkScheduleLibrary, WorkSchedule,
		WorkScheduleData, WorkScheduleDataBuffer, BOEditContext<WorkScheduleDataBuffer>>.BMCollection
	{
		#region Constructors

		private WorkScheduleLibrary()
		{
		}

		#endregion
	}
}
