/*
 * Plugs resource classes into library-entity replication by giving the base class the class
 * filter, duplicate and name-prompt callbacks, ResourceClasses collection and manager. The
 * destination is always Replicator.Target. Targets are located and duplicates detected by name,
 * and the copy is made from an exported DTO carrying the resolved name.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class ResourceClassReplicator : LibraryEntityReplicator<Library, ResourceClass>
    {
        protected override Func<ResourceClass, bool> GetFilter() => Filters.ResourceClass;
        protected override DuplicateOptionCallback<ResourceClass> GetDuplicateOptionCallback() => DuplicateOptions.ResourceClass;
        protected override NamePromptCallback<ResourceClass> GetNamePromptCallback() => DuplicateOptions.ResourceClassNamePrompt;
        protected override IBusinessObjectCollection<ResourceClass> GetCollection(Library parent) => parent.ResourceClasses;
        protected override BOManager<ResourceClass> GetManager(LibraryEntityManager container) => container.ResourceClass;
        /// <summary>
        /// The source library is ignored; every resource class is placed in the replicator's target
        /// library.
        /// </summary>
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// ResolveName picks the original or a new (possibly prompted) name, which overwrites the
        /// DTO's Name before the target imports the content with no data flags.
        /// </summary>
        protected override void ImportContent(ResourceClass source, ResourceClass target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(ResourceClass source, Library targetParent)
        {
            return targetParent.ResourceClasses.Find(source.Name);
        }

        /// <summary>
        /// Any existing class with this name in the given library makes the name a duplicate.
        /// </summary>
        protected override Boolean IsDuplicateName(String name, ResourceClass source, Library parent)
        {
            return parent.ResourceClasses.Find(name) != null;
        }

        protected override Int32 GetNameMaxLength(ResourceClass item) => ResourceClass.NameProperty.GetDescriptor().GetMaxLength(item);
    }
}
