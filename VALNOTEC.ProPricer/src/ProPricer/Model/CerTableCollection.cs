using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    ///  Represents the collection of Cer Tables that belong to a library.
    /// </summary>
    public sealed class CerTableCollection: 
        UniqueNamedEntity<Library, CerTableCollection, CerTable, CerTableData, CerTableDataBuffer, BOEditContext<CerTableDataBuffer>>.BMCollection
    {
        /// <summary>
        /// Private constructor, so this class is never created from outside.
        /// </summary>
        private CerTableCollection() : base() { }

    }
}
