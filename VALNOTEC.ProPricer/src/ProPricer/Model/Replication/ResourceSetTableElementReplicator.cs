/*
 * Replicates resource set table elements, where each element is keyed by its resource set. The
 * parent table is resolved through Services, and the target element is the one in that table whose
 * resource set matches the source's resolved set. The source content is then exported, and its
 * resource, resource set and field references are remapped into the target library. Finally the
 * result is imported into the target element.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class ResourceSetTableElementReplicator :
        LibraryEntityReplicator<ResourceSetTable, ResourceSetTableElement>
    {
        protected override Func<ResourceSetTableElement, bool> GetFilter()
        {
            return Filters.ResourceSetTableElement;
        }

        protected override DuplicateOptionCallback<ResourceSetTableElement> GetDuplicateOptionCallback()
        {
            return DuplicateOptions.ResourceSetTableElement;
        }

        protected override IBusinessObjectCollection<ResourceSetTableElement> GetCollection(ResourceSetTable parent)
        {
            return parent.Elements;
        }

        protected override BOManager<ResourceSetTableElement> GetManager(LibraryEntityManager container)
        {
            return container.ResourceSetTable.Element;
        }

        protected override ResourceSetTable ResolveParent(ResourceSetTable source)
        {
            // The target table is the counterpart that Services resolves for the source table, not
            // the replicator's target library.
            return Services.ResourceSetTable.Resolve(source);
        }

        protected override IBusinessObject FindTarget(ResourceSetTableElement source, ResourceSetTable targetParent)
        {
            var resourceSet = Services.ResourceSet.Resolve(source.ResourceSet);
            return targetParent.Elements.Find(resourceSet);
        }

        protected override string GetItemIdentification(ResourceSetTableElement item)
        {
            // The element is identified by its resource set's name, the same key that FindTarget
            // matches on.
            return item.ResourceSet.Name;
        }

        protected override void ImportContent(ResourceSetTableElement source, ResourceSetTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            
            // A new target gets the source's resource set mapped into the target, optionally under
            // a new name. An existing target keeps its own set, which FindTarget has already
            // matched.
            if(target.IsNew())
            {
                if(withNewName)
                    dto.ResourceSetId = Services.ResourceSet.ResolveNewId(dto.ResourceSetId, promptForNewName, newNameOriginator);
                else
                    dto.ResourceSetId = Services.ResourceSet.ResolveId(dto.ResourceSetId);
            }
            else
                dto.ResourceSetId = target.DataBuffer.ResourceSet.Id;

            // The details still carry source-library ids at this point, so they must be remapped
            // before the import.
            PrepareContent(dto, source, target);

            target.ImportContent(dto, CoreDataFlags.None);
        }

        private void PrepareContent(ResourceSetTableElementData dto, ResourceSetTableElement source, ResourceSetTableElement target)
        {
            // For each detail, the resource id is remapped, any nested resource set reference is
            // translated, and the resource fields are prepared.
            for (int i = 0; i < dto.Details.Count; i++)
            {
                var detail = dto.Details[i];
                detail.Resource.Id = Services.Resource.ResolveId(detail.Resource.Id);
                if (detail.ResourceSetId.HasValue)
                {
                    // The nested id refers to a set in the source library. The code finds that
                    // set, then the element for it in the same source table, and resolves that
                    // element into the target to get the target set id.
                    var resourceSet = source.ParentLibrary.ResourceSets.Find(detail.ResourceSetId.Value).Value();
                    detail.ResourceSetId = Services.ResourceSetTableElement.Resolve(source.ParentCollection.Find(resourceSet).Value()).ResourceSet.Id;
                }
                    
                Services.PrepareResourceFieldsDto(ref detail.Resource.Fields.Data);
                // The edited detail is stored back at index i, so changes made to the local copy
                // are not lost.
                dto.Details.Items[i] = detail;
            }
        }
    }
}
