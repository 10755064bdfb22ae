/*
 * Holds a cover-sheet info object's core data and an IsDefault flag, and exposes its owner typed
 * as CoverSheetInfo.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  using VALNOTEC.ProPricer.Data.Core;
  using VALNOTEC.ProPricer.Data.Core.DTO;
  using VALNOTEC.ProPricer.Model.General;

  public sealed class CoverSheetInfoDataBuffer: BODataBuffer
  {
    internal CoreCoverSheetInfoData Data;

    internal bool IsDefault;

    internal CoverSheetInfoDataBuffer()
    {
    }

    internal new CoverSheetInfo Owner
    {
      get { return (CoverSheetInfo)base.Owner; }
    }
  }
}
