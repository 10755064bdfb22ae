/*
 * Sealed collection holding the detail rows of one resource set table element; all its behaviour
 * comes from the generic ChildEntity base, and it declares only a private constructor.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    public sealed class ResourceSetTableElementDetailCollection : ChildEntity<ResourceSetTableElement, ResourceSetTableElementDetailCollection, ResourceSetTableElementDetail, ResourceSetTableElementData.Detail, ResourceSetTableElementDetailDataBuffer, BOEditContext<ResourceSetTableElementDetailDataBuffer>>.BMCollection
    {
        private ResourceSetTableElementDetailCollection()
        {
        }
    }
}
