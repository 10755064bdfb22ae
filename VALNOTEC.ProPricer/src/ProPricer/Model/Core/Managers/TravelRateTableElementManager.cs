/*
 * Binds the elements of a travel rate table to the generic business-entity manager, with the table
 * as parent and its elements field as storage. Unloading a table's elements disposes them.
 * TravelRateTableManager reaches this manager through its Element property.
 */
using VALNOTEC.Core ;
using VALNOTEC.ProPricer ;
using VALNOTEC.ProPricer.Model ;
using VALNOTEC.ProPricer.Model.Core ;
using VALNOTEC.ProPricer.Model.Core.EntityModels ;
using VALNOTEC.ProPricer.Model.Core.DataBuffers ;
using VALNOTEC.ProPricer.Model.Core.EditContexts ;
using VALNOTEC.ProPricer.Data ;
using VALNOTEC.ProPricer.Data.Core ;
using VALNOTEC.ProPricer.Data.Core.DTO ;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand ;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class TravelRateTableElementManager : BusinessEntity<TravelRateTable, TravelRateTableElementCollection, TravelRateTableElement, TravelRateTableElementData, TravelRateTableElementDataBuffer, BOEditContext<TravelRateTableElementDataBuffer>>.BMManager
    {
        private TravelRateTableElementManager()
        {
        }

        /// <summary>
        /// The element collection is read from and written to the table's elements field, and
        /// nowhere else in this manager.
        /// </summary>
        protected override TravelRateTableElementCollection GetCollectionValue(TravelRateTable parent)
        {
            return parent.elements;
        }

        protected override void SetCollectionValue(TravelRateTable parent, TravelRateTableElementCollection value)
        {
            parent.elements = value;
        }

        /// <summary>
        /// Unloading is handed entirely to DisposeContent for the given travel rate table.
        /// </summary>
        protected override void UnloadContent(TravelRateTable parent)
        {
            DisposeContent(parent);
        }
    }
}
