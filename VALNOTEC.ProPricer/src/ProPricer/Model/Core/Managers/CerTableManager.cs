/*
 * Manager for a library's CER tables that keeps the collection in the library's cerTables field
 * and offers the table element manager as a sub-manager.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class CerTableManager : BusinessEntity<Library, CerTableCollection, CerTable, CerTableData, CerTableDataBuffer, BOEditContext<CerTableDataBuffer>>.BMManager
  {
    private CerTableElementManager elementManager;

    private CerTableManager()
    {}

    protected override CerTableCollection GetCollectionValue(Library parent)
      => parent.cerTables;

    protected override void SetCollectionValue(Library parent, CerTableCollection value)
      => parent.cerTables = value;

    /// <summary>
    /// Passes elementManager by reference so that GetSubManager can store the element manager in
    /// it. The attributes hide the property from debugger views and make the debugger step over the
    /// getter.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal CerTableElementManager Element
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref elementManager);
    }
  }
}
