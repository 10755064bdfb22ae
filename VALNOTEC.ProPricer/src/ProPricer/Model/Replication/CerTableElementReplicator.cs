/*
 * Replicates CER table elements between tables by supplying the hooks that the generic
 * LibraryEntityReplicator base calls: filter, duplicate-option callback, child collection, manager
 * and parent resolution. A source element is matched in the target table by its resource group and
 * identified by that group's name. Import exports the source to a DTO, sets its resource group id,
 * rewrites the other referenced ids through Services, then imports the DTO into the target.
 */
using System;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class CerTableElementReplicator : LibraryEntityReplicator<CerTable, CerTableElement>
    {
        protected override Func<CerTableElement, bool> GetFilter() { return Filters.CerTableElement; }

        protected override DuplicateOptionCallback<CerTableElement> GetDuplicateOptionCallback() { return DuplicateOptions.CerTableElement; }

        protected override IBusinessObjectCollection<CerTableElement> GetCollection(CerTable parent) { return parent.Elements; }

        protected override BOManager<CerTableElement> GetManager(LibraryEntityManager container) { return container.CerTable.Element; }

        protected override CerTable ResolveParent(CerTable source) { return Services.CerTable.Resolve(source); }

        protected override IBusinessObject FindTarget(CerTableElement source, CerTable targetParent)
        {
            // The source's group is first resolved through Services, and the result is used to
            // look up the matching element in the target table.
            var group = Services.ResourceGroup.Resolve(source.ResourceGroup);
            return targetParent.Elements.Find(group);
        }

        protected override string GetItemIdentification(CerTableElement item) { return item.ResourceGroup.Name; }

        protected override void ImportContent(CerTableElement source, CerTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            // A new target gets its group from the source id, through ResolveNewId when a new name
            // is wanted (which may prompt) or ResolveId otherwise; an existing target keeps its
            // own group.
            if (target.IsNew())
            {
                if (withNewName) dto.ResourceGroupId = Services.ResourceGroup.ResolveNewId(dto.ResourceGroupId, promptForNewName, newNameOriginator);
                else dto.ResourceGroupId = Services.ResourceGroup.ResolveId(dto.ResourceGroupId);
            }
            else
                dto.ResourceGroupId = target.DataBuffer.ResourceGroup.Id;
            PrepareContent(dto, source, target);
            target.ImportContent(dto, CoreDataFlags.None);
        }

        private void PrepareContent(CerTableElementData dto, CerTableElement source, CerTableElement target)
        {
            // Rewrites the factor id, then each base filter's resource, resource class and field
            // data, then each derivative element's resource, field rules and factor; the field
            // helpers take ref arguments.
            dto.FactorId = Services.Factor.ResolveId(dto.FactorId);

            foreach (var filter in dto.BaseFilterItems)
            {
                filter.ResourceId = Services.Resource.ResolveId(filter.ResourceId);
                filter.ResourceClassId = Services.ResourceClass.ResolveId(filter.ResourceClassId);
                Services.PrepareResourceFieldsFilterDto(ref filter.ResourceFields.Data, ref filter.TextResourceFields);
            }

            foreach (var item in dto.DerivativeElements)
            {
                item.Resource.Id = Services.Resource.ResolveId(item.Resource.Id);
                Services.PrepareResourceFieldsRuleDto(ref item.Resource.Fields.Data, ref item.Rules);
                item.FactorId = Services.Factor.ResolveId(item.FactorId);
            }
        }
    }
}
