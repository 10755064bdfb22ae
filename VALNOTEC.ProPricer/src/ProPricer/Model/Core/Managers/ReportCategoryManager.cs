/*
 * Connects the generic entity manager, typed with the report category record, its data buffer and
 * a plain edit context, to the collection field on report defaults, so categories hang off that
 * item rather than off the workspace itself.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    /// <summary>
    /// Binds the report categories kept under a workspace's report defaults.
    /// </summary>
    internal sealed class ReportCategoryManager:
        BusinessEntity<ReportDefaults, ReportCategoryCollection, ReportCategory, VALNOTEC.ProPricer.Data.Core.DTO.ReportCategoryData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportCategoryDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ReportCategoryDataBuffer>>.BMManager
    {
        private ReportCategoryManager() { }

        protected override ReportCategoryCollection GetCollectionValue(ReportDefaults parent)
        { return parent.categories; }
        /// <summary>
        /// Replaces the field with the given reference; nothing is checked or copied.
        /// </summary>
        protected override void SetCollectionValue(ReportDefaults parent, ReportCategoryCollection value)
        { parent.categories = value; }
    }
}
