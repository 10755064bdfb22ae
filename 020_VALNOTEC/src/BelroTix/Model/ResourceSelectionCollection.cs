using System.Windows.Forms;
using VALNOTEC.Core.Base.Collections;
using VALNOTEC.BelroTix.Common.ServiceModel;
using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Data.Core;
using VALNOTEC.BelroTix.Data.Core.DTO;
using VALNOTEC.BelroTix.Data.Core.DTO.Attributes;
using VALNOTEC.BelroTix.Data.Replication;
using VALNOTEC.BelroTix.Model.Business;
using VALNOTEC.BelroTix.Model.Calculation;
using VALNOTEC.BelroTix.Model.Core;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;
using VALNOTEC.BelroTix.Model.Core.EditContexts;
using VALNOTEC.BelroTix.Model.Core.EntityModels;
using VALNOTEC.BelroTix.Model.Core.EntityModels.LibraryEntities;
using VALNOTEC.BelroTix.Model.General;
using VALNOTEC.BelroTix.Model.General.Rules;
using VALNOTEC.BelroTix.Model.Main;
using VALNOTEC.BelroTix.Model.Replication;
using VALNOTEC.BelroTix.Model.US.Business;
using LibraryCategory = VALNOTEC.BelroTix.Model.General.LibraryCategory;
using FloatingPropertyPanel = VALNOTEC.BelroTix.Model.General.FloatingPropertyPanel;
using Material = VALNOTEC.BelroTix.Model.General.Material;

namespace VALNOTEC.BelroTix.Model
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
