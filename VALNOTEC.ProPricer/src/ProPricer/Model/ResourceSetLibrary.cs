/*
 * Declares the collection type that holds ResourceSet entities under a Library. It reuses the
 * generic UniqueNamedEntity collection with ResourceSetData transfer objects and
 * ResourceSetDataBuffer edit buffers, and its private constructor means outside code cannot create
 * one with new.
 */
using CORE = VALNOTEC.ProPricer.Model.Core;
using DATA = VALNOTEC.ProPricer.Data;
using DATACORE = VALNOTEC.ProPricer.Data.Core;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;
using GEN = VALNOTEC.ProPricer.Model.General;
using COLLECTIONS = VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class ResourceSetLibrary : CORE.EntityModels.UniqueNamedEntity<VALNOTEC.ProPricer.Model.Library, VALNOTEC.ProPricer.Model.ResourceSetLibrary, ResourceSet, DTO.ResourceSetData, CORE.DataBuffers.ResourceSetDataBuffer, CORE.BOEditContext<CORE.DataBuffers.ResourceSetDataBuffer>>.BMCollection
    {
        private ResourceSetLibrary()
        {
        }
    }
}
