using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Data.Core;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;
using VALNOTEC.BelroTix.Model.Core.EntityModels;
using System.Data;

namespace VALNOTEC.BelroTix.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    /// <summary>
    /// Binds the report categories kept under a workspace's report defaults.
    /// </summary>
    internal sealed class ReportCategoryManager:
        BusinessEntity<ReportDefaults, ReportCategoryCollection, ReportCategory, VALNOTEC.BelroTix.Data.Core.DTO.ReportCategoryData, VALNOTEC.BelroTix.Model.Core.DataBuffers.ReportCategoryDataBuffer, BOEditContext<VALNOTEC.BelroTix.Model.Core.DataBuffers.ReportCategoryDataBuffer>>.BMManager
    {
        private ReportCategoryManager() { }

        protected override ReportCategoryCollection GetCollectionValue(ReportDefaults parent)
        { return parent.categories; }
        protected override void SetCollectionValue(ReportDefaults parent, ReportCategoryCollection value)
        { parent.categories = value; }
    }
}
