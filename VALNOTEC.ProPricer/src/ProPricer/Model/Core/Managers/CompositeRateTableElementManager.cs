/*
 * Manages the elements of a composite rate table on top of the resource-rate-table-element
 * BMManager, and maps its collection to the table's elements field. CompositeRateTableManager
 * hands out this manager through its Element property. Unloading a table's content goes to the
 * base DisposeContent, so unload and dispose share one path for these elements, as in the band and
 * burden element managers.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = CompositeRateTableElement;  // Ease sub-managers generic type referral without hurting usage elegancy.

	internal sealed class CompositeRateTableElementManager: ResourceRateTableElement<CompositeRateTable, CompositeRateTableElementCollection, CompositeRateTableElement, CompositeRateTableElementData, CompositeRateTableElementDataBuffer, BOEditContext<CompositeRateTableElementDataBuffer>>.BMManager
	{
		#region Constructor(s)
		CompositeRateTableElementManager() {}
		#endregion


		#region Abstraction Implementation
		protected override CompositeRateTableElementCollection GetCollectionValue(CompositeRateTable parent) { return parent.elements; }
		protected override void SetCollectionValue(CompositeRateTable parent, CompositeRateTableElementCollection value) { parent.elements = value; }

		protected override void UnloadContent(CompositeRateTable parent)
		{
			DisposeContent(parent);
		}
		#endregion
	}
}
