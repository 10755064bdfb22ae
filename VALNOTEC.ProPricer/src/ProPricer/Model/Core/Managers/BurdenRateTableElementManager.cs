/*
 * Manages the element collection of a BurdenRateTable through the inherited business-entity
 * BMManager, with a getter and setter for the table's elements field. UnloadContent is redirected
 * to the base DisposeContent, so unloading a burden rate table's content sends its elements down
 * the disposal path, as the band rate table element manager does.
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
	using Element = BurdenRateTableElement;  // Ease sub-managers generic type referral without hurting usage elegancy.

	internal sealed class BurdenRateTableElementManager: BusinessEntity<BurdenRateTable, BurdenRateTableElementCollection, BurdenRateTableElement, BurdenRateTableElementData, BurdenRateTableElementDataBuffer, BOEditContext<BurdenRateTableElementDataBuffer>>.BMManager
	{
		#region Constructor(s)
		BurdenRateTableElementManager() {}
		#endregion


		#region Abstraction Implementation
		protected override BurdenRateTableElementCollection GetCollectionValue(BurdenRateTable parent) { return parent.elements; }
		protected override void SetCollectionValue(BurdenRateTable parent, BurdenRateTableElementCollection value) { parent.elements = value; }

		protected override void UnloadContent(BurdenRateTable parent)
		{
			DisposeContent(parent);
		}
		#endregion
	}
}
