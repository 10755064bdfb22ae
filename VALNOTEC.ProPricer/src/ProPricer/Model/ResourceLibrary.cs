/*
 * Adds nothing to the generic UniqueNamedEntity collection behaviour for Resource entities within
 * a Library; its private constructor means outside code cannot create one with new.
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
    /// <summary>
    /// Represents a library of Resource entities.
    /// </summary>
    public sealed class ResourceLibrary : UniqueNamedEntity<Library, ResourceLibrary, Resource, ResourceData, ResourceDataBuffer, BOEditContext<ResourceDataBuffer>>.BMCollection
    {
        private ResourceLibrary()
        {
        }
    }
}
