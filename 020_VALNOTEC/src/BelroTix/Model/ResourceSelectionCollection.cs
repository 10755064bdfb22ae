using System.Windows.Forms;
using VALNOTEC.Core.Base.Collections;
using VALNOTEC.ProPricer.Common.ServiceModel;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Core.DTO.Attributes;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.Business;
using VALNOTEC.ProPricer.Model.Calculation;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.EntityModels.LibraryEntities;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Main;
using VALNOTEC.ProPricer.Model.Replication;
using VALNOTEC.ProPricer.Model.US.Business;
using LibraryCategory = VALNOTEC.ProPricer.Model.General.LibraryCategory;
using FloatingPropertyPanel = VALNOTEC.ProPricer.Model.General.FloatingPropertyPanel;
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
        /// A private constructor means instances are created only by the base selection
        /// infrastructure; this collection adds no behaviour of its own.
        /// </summary>
        private ResourceSelectionCollection()
        {
        }
        #endregion
    }
    #endregion
}
