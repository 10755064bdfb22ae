/*
 * Declares the collection of material selections held in a library. It adds no members, so its
 * storage and behaviour come from the generic Selection base, using SelectionData and
 * SelectionDataBuffer.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model {
    #region BM Material Selections

    #region >> Material Selection Collection

    public sealed class MaterialSelectionCollection :
        Selection<Library, MaterialSelectionCollection, MaterialSelection, SelectionData, SelectionDataBuffer>.BMCollection {
        #region Construction and Destruction

        /// <summary>
        /// The constructor is private, so no code outside this class can create the collection with
        /// new.
        /// </summary>
        private MaterialSelectionCollection() {
        }

        #endregion
    }
    #endregion
    #endregion
}
