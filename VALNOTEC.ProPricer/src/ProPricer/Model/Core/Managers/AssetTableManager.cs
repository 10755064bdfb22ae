/*
 * Manages the asset tables of a Library through the inherited rate-table BMManager, unlike the
 * accounting calendar and burden pool managers, which use the unique-named-entity one. The class
 * adds only the getter and setter that read and replace the Library's assetTables field, with no
 * check or copy of the value.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = AssetTable;  // Ease sub-managers generic type referral without hurting usage elegancy.

	sealed class AssetTableManager: RateTable<Library, AssetTableCollection, AssetTable, AssetTableData, AssetTableDataBuffer, BOEditContext<AssetTableDataBuffer>>.BMManager
	{
		#region Constructor(s)
		AssetTableManager() {}
		#endregion


		#region Abstraction Implementation
		protected override AssetTableCollection GetCollectionValue(Library parent) { return parent.assetTables; }
		protected override void SetCollectionValue(Library parent, AssetTableCollection value) { parent.assetTables = value; }
		#endregion
	}
}
