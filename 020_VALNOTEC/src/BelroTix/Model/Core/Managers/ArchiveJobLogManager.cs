using VALNOTEC.BelroTix.Model.Core.EntityModels;
using System.Data;

namespace VALNOTEC.BelroTix.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    /// <summary>
    /// Binds the archive job logs of a workspace to their collection field.
    /// </summary>
    internal sealed class ArchiveJobLogManager:
        BusinessEntity<Workspace, ArchiveJobLogCollection, ArchiveJobLog, VALNOTEC.BelroTix.Data.Core.DTO.ArchiveJobLogData, VALNOTEC.BelroTix.Model.Core.DataBuffers.ArchiveJobLogDataBuffer, BOEditContext<VALNOTEC.BelroTix.Model.Core.DataBuffers.ArchiveJobLogDataBuffer>>.BMManager
    {
        private ArchiveJobLogManager() { }

        protected override ArchiveJobLogCollection GetCollectionValue(Workspace parent)
        { return parent.archiveJobLogs; }
        protected override void SetCollectionValue(Workspace parent, ArchiveJobLogCollection value)
        { parent.archiveJobLogs = value; }
    }
}
