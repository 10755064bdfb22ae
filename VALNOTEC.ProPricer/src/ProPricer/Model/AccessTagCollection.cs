/*
 * Declares the workspace's collection of access tags on the unique-named entity collection base,
 * and answers true when that base asks whether the collection's item order should be kept.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    // Collections
    public sealed class AccessTagCollection : UniqueNamedEntity<Workspace, AccessTagCollection, AccessTag, AccessTagData, AccessTagDataBuffer, BOEditContext<AccessTagDataBuffer>>.BMCollection
    {
        // Construction
        private AccessTagCollection()
        {
        }

        // Methods
        protected override sealed bool KeepItemOrder()
        {
            return true;
        }
    }
}
