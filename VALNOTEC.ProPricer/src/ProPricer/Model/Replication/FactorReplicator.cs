/*
 * Supplies the factor-specific pieces of library-entity replication: the factor filter, the
 * duplicate and name-prompt callbacks, the Factors collection and the factor manager. Destination
 * is always Replicator.Target. Targets are found and duplicates detected by name, and content
 * moves through an exported DTO that gets the resolved name before import.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class FactorReplicator : LibraryEntityReplicator<Library, Factor>
    {
        protected override Func<Factor, bool> GetFilter() => Filters.Factor;
        protected override DuplicateOptionCallback<Factor> GetDuplicateOptionCallback() => DuplicateOptions.Factor;
        protected override NamePromptCallback<Factor> GetNamePromptCallback() => DuplicateOptions.FactorNamePrompt;
        protected override IBusinessObjectCollection<Factor> GetCollection(Library parent) => parent.Factors;
        protected override BOManager<Factor> GetManager(LibraryEntityManager container) => container.Factor;
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// The DTO decouples the copy from the source object; the name resolved here is the only
        /// field altered before the target imports it.
        /// </summary>
        protected override void ImportContent(Factor source, Factor target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(Factor source, Library targetParent)
        {
            return targetParent.Factors.Find(source.Name);
        }

        /// <summary>
        /// True whenever the library already holds a factor with this name, regardless of which
        /// source is being copied.
        /// </summary>
        protected override Boolean IsDuplicateName(String name, Factor source, Library parent)
        {
            return parent.Factors.Find(name) != null;
        }

        protected override Int32 GetNameMaxLength(Factor item) => Factor.Properties.NameProperty.GetDescriptor().GetMaxLength(item);
    }
}
