/*
 * Collection type for TMRateTable objects. It closes the generic resource rate table collection
 * over the TMRateTable data, buffer, edit context and element collection types, and adds no
 * members of its own.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Derives from ResourceRateTable's BMCollection, whereas TMRateTable itself derives from
    /// DerivedResourceRateTable's BMObject.
    /// </summary>
    public sealed class TMRateTableCollection
        : ResourceRateTable<TMRateTableCollection, TMRateTable, TMRateTableData, TMRateTableDataBuffer,
            BOEditContext<TMRateTableDataBuffer>, TMRateTableElementCollection>.BMCollection
    {

        #region Constructors
        /// <summary>Initializes this instance to predefault state. Assumes the object is in undefined state.</summary>
        private TMRateTableCollection()
        {

        }

        #endregion Constructors


    }
}
