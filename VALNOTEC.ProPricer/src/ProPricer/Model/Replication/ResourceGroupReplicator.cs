/*
 * Supplies resource groups to library-entity replication: the group filter, the duplicate and
 * name-prompt callbacks, the ResourceGroups collection and the group manager. The destination is
 * always Replicator.Target. Groups are matched and checked for clashes by name, and their content
 * is copied through an exported DTO whose name is resolved before import.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class ResourceGroupReplicator : LibraryEntityReplicator<Library, ResourceGroup>
    {
        protected override Func<ResourceGroup, bool> GetFilter() => Filters.ResourceGroup;
        protected override DuplicateOptionCallback<ResourceGroup> GetDuplicateOptionCallback() => DuplicateOptions.ResourceGroup;
        protected override NamePromptCallback<ResourceGroup> GetNamePromptCallback() => DuplicateOptions.ResourceGroupNamePrompt;
        protected override IBusinessObjectCollection<ResourceGroup> GetCollection(Library parent) => parent.ResourceGroups;
        protected override BOManager<ResourceGroup> GetManager(LibraryEntityManager container) => container.ResourceGroup;
        /// <summary>
        /// The source library is ignored; every group goes to the replicator's target library.
        /// </summary>
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// Only Name is rewritten on the exported DTO, so the target imports everything else
        /// exactly as the source exported it.
        /// </summary>
        protected override void ImportContent(ResourceGroup source, ResourceGroup target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(ResourceGroup source, Library targetParent)
        {
            return targetParent.ResourceGroups.Find(source.Name);
        }

        /// <summary>
        /// True when the library already has a group with this name; the source argument plays no
        /// part.
        /// </summary>
        protected override Boolean IsDuplicateName(String name, ResourceGroup source, Library parent)
        {
            return parent.ResourceGroups.Find(name) != null;
        }

        protected override Int32 GetNameMaxLength(ResourceGroup item) => ResourceGroup.NameProperty.GetDescriptor().GetMaxLength(item);
    }
}
