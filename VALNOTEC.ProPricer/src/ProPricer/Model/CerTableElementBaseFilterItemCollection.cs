/*
 * Typed collection of a CER table element's base filter items; all of its behaviour comes from the
 * generic ChildEntity BMCollection base.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using BOEditContext = VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.CerTableElementDataBuffer.BaseFilterItem>;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class CerTableElementBaseFilterItemCollection : Core.EntityModels.ChildEntity<CerTableElement, CerTableElementBaseFilterItemCollection, CerTableElementBaseFilterItem, CerTableElementData.BaseFilterItem, CerTableElementDataBuffer.BaseFilterItem, BOEditContext<CerTableElementDataBuffer.BaseFilterItem>>.BMCollection
    {
        /// <summary>
        /// The owning element gets its instance through BMCollection.Initialize and
        /// InitializeOrUpdate, which take the field by ref.
        /// </summary>
        private CerTableElementBaseFilterItemCollection() { }
    }
}
