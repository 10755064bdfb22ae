using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Element collection of a DirectRateTable. All behaviour is inherited. The private
    /// constructor leaves creation to the framework.
    /// </summary>
    public sealed class DirectRateTableElementCollection
        : ResourceRateTableElement<DirectRateTable, DirectRateTableElementCollection, DirectRateTableElement, DirectRateTableElementData,
            DirectRateTableElementDataBuffer, BOEditContext<DirectRateTableElementDataBuffer>>.BMCollection
    {
        private DirectRateTableElementCollection()
        {
        }
    }
}
