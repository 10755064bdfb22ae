using VALNOTEC;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.BelroTix.Data.Core.DTO;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;
using VALNOTEC.BelroTix.Model.Core.EntityModels;
using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core.Managers
{
  /// <summary>
  /// Curves are stored as a CurveLibrary on Library.curves, and the base manager creates it lazily.
  /// </summary>
  internal sealed class CurveManager: Curve.BMManager
  {
    CurveManager()
    {
    }

    protected override CurveLibrary GetCollectionValue(Library parent)
    {
      return parent.curves;
    }

    protected override void SetCollectionValue(Library parent, CurveLibrary value)
    {
      parent.curves = value;
    }
  }
}
