/*
 * Connects the generic entity manager, typed with the archive job log record, its data buffer and
 * a plain edit context, to the workspace field holding those items; besides a private constructor
 * it adds only the two field accessors.
 */
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    /// <summary>
    /// Binds the archive job logs of a workspace to their collection field.
    /// </summary>
    internal sealed class ArchiveJobLogManager:
        BusinessEntity<Workspace, ArchiveJobLogCollection, ArchiveJobLog, VALNOTEC.ProPricer.Data.Core.DTO.ArchiveJobLogData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ArchiveJobLogDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ArchiveJobLogDataBuffer>>.BMManager
    {
        private ArchiveJobLogManager() { }

        protected override ArchiveJobLogCollection GetCollectionValue(Workspace parent)
        { return parent.archiveJobLogs; }
        /// <summary>
        /// Stores the given collection on the workspace as is, with no null check.
        /// </summary>
        protected override void SetCollectionValue(Workspace parent, ArchiveJobLogCollection value)
        { parent.archiveJobLogs = value; }
    }
}
