/*
 * Declares the collection type that holds a library's escalation rate tables. All behaviour comes
 * from the generic RateTable base, and the private constructor prevents construction with new
 * outside the class.
 */
using VALNOTEC.ProPricer.Model.Core;
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Managers;

    public sealed class EscalationRateTableCollection : RateTable<Library, EscalationRateTableCollection, EscalationRateTable, EscalationRateTableData, EscalationRateTableDataBuffer, BOEditContext<EscalationRateTableDataBuffer>>.BMCollection
    {

        private EscalationRateTableCollection() { }

    }
}
