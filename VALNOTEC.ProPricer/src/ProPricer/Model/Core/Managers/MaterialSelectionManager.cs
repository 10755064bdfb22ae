/*
 * Manages the material selections of a Library, stored in its materialSelections field. This
 * manager uses the shared selection data types and a SelectionEditContext instead of the plain
 * edit context, while loading and editing stay in the generic base manager.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class MaterialSelectionManager :
		BusinessEntity<Library, MaterialSelectionCollection, MaterialSelection, SelectionData,
			SelectionDataBuffer, SelectionEditContext<SelectionDataBuffer>>.BMManager
	{
		private MaterialSelectionManager() { }

		protected override MaterialSelectionCollection GetCollectionValue(Library parent) => parent.materialSelections;

		protected override void SetCollectionValue(Library parent, MaterialSelectionCollection value) => parent.materialSelections = value;
	}
}
