/*
 * Replicates escalation rate table elements into the target counterpart of their parent table,
 * which ResolveParent obtains from Services.EscalationRateTable. Elements are matched and checked
 * for duplicates by name within that table. ImportContent copies the exported data and changes
 * only the name, which ResolveName produces using the element's own name prompt and the length
 * limit of the element name property.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.EscalationRateTableElementData;
    using ParentEntity = Data.Core.DTO.EscalationRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    internal class EscalationRateTableElementReplicator : LibraryEntityReplicator<EscalationRateTable, EscalationRateTableElement>
    {
        protected override Func<EscalationRateTableElement, bool> GetFilter()
        {
            Func<EscalationRateTableElement, bool> filter = Filters.EscalationRateTableElement;
            return filter;
        }

        protected override DuplicateOptionCallback<EscalationRateTableElement> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<EscalationRateTableElement> callback = DuplicateOptions.EscalationRateTableElement;
            return callback;
        }

        protected override NamePromptCallback<EscalationRateTableElement> GetNamePromptCallback()
        {
            NamePromptCallback<EscalationRateTableElement> callback = DuplicateOptions.EscalationRateTableElementNamePrompt;
            return callback;
        }

        protected override IBusinessObjectCollection<EscalationRateTableElement> GetCollection(EscalationRateTable parent)
        {
            return parent.Elements;
        }

        protected override Core.Managers.BOManager<EscalationRateTableElement> GetManager(Manager container)
        {
            return container.EscalationRateTable.Element;
        }

        protected override EscalationRateTable ResolveParent(EscalationRateTable source)
        {
            return Services.EscalationRateTable.Resolve(source);
        }

        protected override int GetNameMaxLength(EscalationRateTableElement item)
        {
            return EscalationRateTableElement.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
        }

        /// <summary>
        /// Unlike composite elements, these are matched by name, and only inside the resolved
        /// parent table, so elements of other tables cannot clash with it.
        /// </summary>
        protected override IBusinessObject FindTarget(EscalationRateTableElement source, EscalationRateTable targetParent)
        {
            return targetParent.Elements.Find(source.Name);
        }

        protected override bool IsDuplicateName(string name, EscalationRateTableElement source, EscalationRateTable parent)
        {
            // A name counts as a duplicate only when it already exists in this parent's elements.
            return parent.Elements.Find(name) != null;
        }

        /// <summary>
        /// Apart from the name, the exported data is imported unchanged; no ids in it are
        /// rewritten.
        /// </summary>
        protected override void ImportContent(EscalationRateTableElement source, EscalationRateTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            DataTransferObject dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto);
        }
    }
}
