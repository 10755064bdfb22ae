/*
 * Manages the element collection of each escalation rate table, which lives in the table's
 * elements field. The generic base manager reads and replaces that field for loading and editing.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class EscalationRateTableElementManager :
		BusinessEntity<EscalationRateTable, EscalationRateTableElementCollection, EscalationRateTableElement,
			EscalationRateTableElementData, EscalationRateTableElementDataBuffer,
			BOEditContext<EscalationRateTableElementDataBuffer>>.BMManager
	{
		private EscalationRateTableElementManager() { }

		protected override EscalationRateTableElementCollection GetCollectionValue(EscalationRateTable parent) => parent.elements;

		protected override void SetCollectionValue(EscalationRateTable parent, EscalationRateTableElementCollection value) => parent.elements = value;

		/// <summary>
		/// Unloading a table's content goes through DisposeContent, so unloading and disposal run
		/// the same cleanup on the elements.
		/// </summary>
		protected override void UnloadContent(EscalationRateTable parent)
		{
			DisposeContent(parent);
		}
	}
}
