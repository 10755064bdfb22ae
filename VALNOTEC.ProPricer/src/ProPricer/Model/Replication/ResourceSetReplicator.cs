/*
 * Configures library-entity replication for resource sets by giving the base class the set filter,
 * callbacks, ResourceSets collection and manager. Every set goes to Replicator.Target. Existing
 * targets and duplicate names are found by name lookup, and each copy is made from an exported DTO
 * that receives the resolved name before import.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class ResourceSetReplicator : LibraryEntityReplicator<Library, ResourceSet>
    {
        protected override Func<ResourceSet, bool> GetFilter() => Filters.ResourceSet;
        protected override DuplicateOptionCallback<ResourceSet> GetDuplicateOptionCallback() => DuplicateOptions.ResourceSet;
        protected override NamePromptCallback<ResourceSet> GetNamePromptCallback() => DuplicateOptions.ResourceSetNamePrompt;
        protected override IBusinessObjectCollection<ResourceSet> GetCollection(Library parent) => parent.ResourceSets;
        protected override BOManager<ResourceSet> GetManager(LibraryEntityManager container) => container.ResourceSet;
        /// <summary>
        /// Returns Replicator.Target whatever source library is passed.
        /// </summary>
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// ResolveName supplies the original or a new (possibly prompted) name; no other DTO field
        /// is altered before the import.
        /// </summary>
        protected override void ImportContent(ResourceSet source, ResourceSet target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(ResourceSet source, Library targetParent)
        {
            return targetParent.ResourceSets.Find(source.Name);
        }

        /// <summary>
        /// A name is taken if any set in the given library already uses it.
        /// </summary>
        protected override Boolean IsDuplicateName(String name, ResourceSet source, Library parent)
        {
            return parent.ResourceSets.Find(name) != null;
        }

        protected override Int32 GetNameMaxLength(ResourceSet item) => ResourceSet.NameProperty.GetDescriptor().GetMaxLength(item);
    }
}
