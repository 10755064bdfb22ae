/*
 * Binds the curve collection to the Library object: it reads the curves field and stores a value
 * in it, which is where the manager keeps each library's curves.
 */
using VALNOTEC;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class CurveManager: NamedEntity<Library, CurveLibrary, Curve, CurveData, CurveDataBuffer, BOEditContext<CurveDataBuffer>>.BMManager
  {
    CurveManager()
    {
    }

    /// <summary>
    /// Reads the field as it is, so a library whose curves are not loaded gives null here.
    /// </summary>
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
