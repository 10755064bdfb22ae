/*
 * Defines the proposal's collection of resource selections, which takes all of its storage and
 * item behaviour from the generic Selection base, here specialized with Proposal, SelectionData
 * and SelectionDataBuffer.
 */
using System.Windows.Forms;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Replication;
using Material = VALNOTEC.ProPricer.Model.General.Material;

namespace VALNOTEC.ProPricer.Model
{
    #region Collection - ResourceSelectionCollection
    /// <summary>
    /// A collection of <see cref="ResourceSelection"/> objects in a <see cref="Proposal"/>.
    /// </summary>
    public sealed class ResourceSelectionCollection : Selection<Proposal, ResourceSelectionCollection, ResourceSelection, SelectionData, SelectionDataBuffer>.BMCollection
    {
        #region Construction
        /// <summary>
        /// Private, so no code outside this class can create an instance with new.
        /// </summary>
        private ResourceSelectionCollection()
        {
        }
        #endregion
    }
    #endregion
}
