/*
 * Ties TaskSelection entities to their owning Proposal through taskSelections. It shares the
 * SelectionData record, SelectionDataBuffer and SelectionEditContext types with
 * ResourceSelectionManager; only the collection, item and Proposal field differ.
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
    
    internal sealed class TaskSelectionManager:
        BusinessEntity<Proposal, TaskSelectionCollection, TaskSelection, VALNOTEC.ProPricer.Data.Core.DTO.SelectionData, SelectionDataBuffer, SelectionEditContext<SelectionDataBuffer>>.BMManager
    {
        /// <summary>
        /// Private, so outside code cannot create it with new.
        /// </summary>
        private TaskSelectionManager() { }

        protected override TaskSelectionCollection GetCollectionValue(Proposal parent)
        { return parent.taskSelections; }
        protected override void SetCollectionValue(Proposal parent, TaskSelectionCollection value)
        { parent.taskSelections = value; }
    }
}
