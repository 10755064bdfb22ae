/*
 * Connects ProductAssignment entities to their owning Proposal through productAssignments, with
 * ProductAssignmentEditContext as the edit context. The BMManager base reads and replaces that
 * collection through the two overrides.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    internal sealed class ProductAssignmentManager:
        BusinessEntity<Proposal, ProductAssignmentCollection, ProductAssignment, VALNOTEC.ProPricer.Data.Core.DTO.ProductAssignmentData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ProductAssignmentDataBuffer, ProductAssignmentEditContext>.BMManager
    {
        /// <summary>
        /// Private, so no outside code can create it with new.
        /// </summary>
        private ProductAssignmentManager() { }

        protected override ProductAssignmentCollection GetCollectionValue(Proposal parent)
        { return parent.productAssignments; }
        protected override void SetCollectionValue(Proposal parent, ProductAssignmentCollection value)
        { parent.productAssignments = value; }
    }
}
