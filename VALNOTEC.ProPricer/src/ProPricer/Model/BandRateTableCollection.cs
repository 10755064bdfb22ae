/*
 * Declares the library's collection of band rate tables by closing the generic RateTable
 * collection over its library, table, data, buffer and edit-context types, with no members of its
 * own.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class BandRateTableCollection : RateTable<Library, BandRateTableCollection, BandRateTable, BandRateTableData, BandRateTableDataBuffer, BOEditContext<BandRateTableDataBuffer>>.BMCollection
	{
		#region Initialization

		BandRateTableCollection()
		{
		}

		#endregion
	}
}
