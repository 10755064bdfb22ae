/*
 * Collection type holding RateBand entities within a Library, with only the generic
 * UniqueNamedEntity collection behaviour; the private constructor blocks construction from outside
 * the class.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class RateBandLibrary : UniqueNamedEntity<Library, RateBandLibrary, RateBand, RateBandData, RateBandDataBuffer, BOEditContext<RateBandDataBuffer>>.BMCollection
    {
        private RateBandLibrary()
        {
        }
    }
}
