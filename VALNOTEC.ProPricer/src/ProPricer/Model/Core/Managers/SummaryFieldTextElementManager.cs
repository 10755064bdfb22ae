/*
 * Manages the text elements of a SummaryFieldTextInfo, held in its elements field. The generic
 * base manager does the work, except that new elements are kept out of AddItem.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class SummaryFieldTextElementManager :
		BusinessEntity<SummaryFieldTextInfo, SummaryFieldTextElementCollection,
			SummaryFieldTextElement, SummaryFieldTextElementData,
			SummaryFieldTextElementDataBuffer, BOEditContext<SummaryFieldTextElementDataBuffer>>.BMManager
	{
		private SummaryFieldTextElementManager() { }

		protected override SummaryFieldTextElementCollection GetCollectionValue(SummaryFieldTextInfo parent) => parent.elements;

		protected override void SetCollectionValue(SummaryFieldTextInfo parent, SummaryFieldTextElementCollection value) => parent.elements = value;

		internal override void AddItem(SummaryFieldTextElement item)
		{
			// Items for which IsNew is true are dropped here. Only existing items reach the base
			// AddItem.
			if (!item.IsNew())
				base.AddItem(item);
		}
	}
}
