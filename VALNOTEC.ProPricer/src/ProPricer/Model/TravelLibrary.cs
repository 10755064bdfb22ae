/*
 * Collection of uniquely named Travel entities belonging to a Library, built entirely from the
 * generic named-entity collection; it adds no members, and its constructor is private.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    /// <threadsafety static="true" instance="false"/>
    public sealed class TravelLibrary : UniqueNamedEntity<Library, TravelLibrary, Travel, TravelData, TravelDataBuffer, BOEditContext<TravelDataBuffer>>.BMCollection
    {
        private TravelLibrary()
        {
        }
    }
}
