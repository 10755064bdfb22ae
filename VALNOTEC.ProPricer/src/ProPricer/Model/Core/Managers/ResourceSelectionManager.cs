/*
 * Ties ResourceSelection entities to their owning Proposal through resourceSelections. It uses the
 * SelectionData record, SelectionDataBuffer and SelectionEditContext types that
 * TaskSelectionManager also uses. The two managers differ in their collection and item types and
 * in the Proposal field they reach.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    internal sealed class ResourceSelectionManager:
        BusinessEntity<Proposal, ResourceSelectionCollection, ResourceSelection, VALNOTEC.ProPricer.Data.Core.DTO.SelectionData, SelectionDataBuffer, SelectionEditContext<SelectionDataBuffer>>.BMManager
    {
        private ResourceSelectionManager() { }

        protected override ResourceSelectionCollection GetCollectionValue(Proposal parent)
        { return parent.resourceSelections; }
        protected override void SetCollectionValue(Proposal parent, ResourceSelectionCollection value)
        { parent.resourceSelections = value; }
    }
}
