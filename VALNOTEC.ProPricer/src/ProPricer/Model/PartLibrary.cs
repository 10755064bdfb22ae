/*
 * Collection of parts within a material library; all behaviour comes from the MaterialLibrary base
 * collection.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class PartLibrary : MaterialLibrary<PartLibrary, Part>.BMCollection
    {
        PartLibrary()
          : base()
        {
        }
    }
}
