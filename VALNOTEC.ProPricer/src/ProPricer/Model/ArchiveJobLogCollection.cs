/*
 * Holds the ArchiveJobLog entities that belong to a Workspace. The collection allows partial
 * content modifications, and adding items does not require any permission.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;


namespace VALNOTEC.ProPricer.Model
{
  public sealed class ArchiveJobLogCollection : BusinessEntity<Workspace, ArchiveJobLogCollection, ArchiveJobLog, ArchiveJobLogData, ArchiveJobLogDataBuffer, BOEditContext<ArchiveJobLogDataBuffer>>.BMCollection
  {
    #region Constructor

    private ArchiveJobLogCollection()
    {
    }

    #endregion

    #region Permissions

    protected override bool SupportsPartialContentModifications()
    {
      return true;
    }

    /// <summary>
    /// Left empty on purpose, so adding an item never throws for lack of permission.
    /// </summary>
    protected override void DemandAddPermission(object state)
    {
    }

    #endregion
  }
}
