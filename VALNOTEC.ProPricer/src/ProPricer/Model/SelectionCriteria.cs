/*
 * Holds the criteria items of a selection as a child collection that keeps its items in order.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Ordered container of <see cref="SelectionCriteriaItem"/>.
    /// </summary>
    public sealed class SelectionCriteria : ChildEntity<ISelection, SelectionCriteria, SelectionCriteriaItem, SelectionCriteriaItemData, SelectionCriteriaItemDataBuffer, Core.BOEditContext<SelectionCriteriaItemDataBuffer>>.BMCollection
    {
        #region Constructor

        private SelectionCriteria() { } //avoid creation with new

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Returning true tells the base collection to keep the order of its items.
        /// </summary>
        protected override bool KeepItemOrder()
        {
            return true;
        }

        #endregion
    }
}
