/*
 * Collection type for TMRateTableElement items. It closes the generic resource rate table element
 * collection over the element's data, buffer and edit context types, with TMRateTable as the first
 * type argument, and adds nothing else.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class TMRateTableElementCollection
        : ResourceRateTableElement<TMRateTable, TMRateTableElementCollection, TMRateTableElement, TMRateTableElementData,
            TMRateTableElementDataBuffer, BOEditContext<TMRateTableElementDataBuffer>>.BMCollection
    {
        private TMRateTableElementCollection()
        {

        }
    }
}
