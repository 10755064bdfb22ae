/*
 * Declares the collection type holding an escalation rate table's elements. Its behaviour comes
 * from the generic UniqueNamedEntity base, and the private constructor blocks construction with
 * new from outside.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class EscalationRateTableElementCollection : UniqueNamedEntity<EscalationRateTable, EscalationRateTableElementCollection, EscalationRateTableElement, EscalationRateTableElementData, EscalationRateTableElementDataBuffer, BOEditContext<EscalationRateTableElementDataBuffer>>.BMCollection
    {
        private EscalationRateTableElementCollection() { }
    };
}
