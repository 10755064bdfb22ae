/*
 * Holds a project item's offeror title, the only field DataEquals compares.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ProjectItemDataBuffer: BODataBuffer
	{
		#region Fields

		internal string OfferorTitle;

		#endregion

		#region Construction

		internal ProjectItemDataBuffer() {}

		#endregion

		#region Data Equality

		internal bool DataEquals(ProjectItemDataBuffer other)
		{
			return	OfferorTitle == other.OfferorTitle;
		}

		#endregion
	}
}
