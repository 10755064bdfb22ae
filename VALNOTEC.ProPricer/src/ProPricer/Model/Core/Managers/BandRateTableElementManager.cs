/*
 * Manages the element collection of a BandRateTable through the inherited business-entity
 * BMManager, and supplies access to the table's elements field. It also overrides UnloadContent so
 * that unloading a table's elements goes to the base DisposeContent, which makes unload and
 * dispose share one path for this collection.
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
	using Element = BandRateTableElement;  // Ease sub-managers generic type referral without hurting usage elegancy.

	internal sealed class BandRateTableElementManager: BusinessEntity<BandRateTable, BandRateTableElementCollection, BandRateTableElement, BandRateTableElementData, BandRateTableElementDataBuffer, BOEditContext<BandRateTableElementDataBuffer>>.BMManager
	{
		#region Constructor(s)
		BandRateTableElementManager() {}
		#endregion


		#region Abstraction Implementation
		protected override BandRateTableElementCollection GetCollectionValue(BandRateTable parent) { return parent.elements; }
		protected override void SetCollectionValue(BandRateTable parent, BandRateTableElementCollection value) { parent.elements = value; }

		protected override void UnloadContent(BandRateTable parent)
		{
			DisposeContent(parent);
		}
		#endregion
	}
}
