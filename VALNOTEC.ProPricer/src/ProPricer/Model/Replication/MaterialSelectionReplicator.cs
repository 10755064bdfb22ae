/*
 * Configures library-entity replication for material selections by handing the base class the
 * matching filter, callbacks, MaterialSelections collection and manager. Every selection is sent
 * to Replicator.Target. Existing targets and name clashes are both found by name lookup. Content
 * is copied through an exported DTO whose name is settled before the target imports it.
 */
using System;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class MaterialSelectionReplicator : LibraryEntityReplicator<Library, MaterialSelection>
    {
        protected override Func<MaterialSelection, bool> GetFilter() => Filters.MaterialSelection;
        protected override DuplicateOptionCallback<MaterialSelection> GetDuplicateOptionCallback() => DuplicateOptions.MaterialSelection;
        protected override NamePromptCallback<MaterialSelection> GetNamePromptCallback() => DuplicateOptions.MaterialSelectionNamePrompt;
        protected override IBusinessObjectCollection<MaterialSelection> GetCollection(Library parent) => parent.MaterialSelections;
        protected override BOManager<MaterialSelection> GetManager(LibraryEntityManager container) => container.MaterialSelection;
        /// <summary>
        /// The source library is not used; the destination is always the replicator's target
        /// library.
        /// </summary>
        protected override Library ResolveParent(Library source) => Replicator.Target;

        /// <summary>
        /// ResolveName decides between the original and a new name (prompting when asked); the rest
        /// of the DTO is imported unchanged with no data flags.
        /// </summary>
        protected override void ImportContent(MaterialSelection source, MaterialSelection target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override IBusinessObject FindTarget(MaterialSelection source, Library targetParent)
        {
            return targetParent.MaterialSelections.Find(source.Name);
        }

        protected override Boolean IsDuplicateName(String name, MaterialSelection source, Library parent)
        {
            return parent.MaterialSelections.Find(name) != null;
        }

        /// <summary>
        /// The maximum name length is taken from the shared Selection name descriptor, so the item
        /// is passed as ISelection.
        /// </summary>
        protected override Int32 GetNameMaxLength(MaterialSelection item) => General.Selection.Properties.NameProperty.GetDescriptor().GetMaxLength((ISelection)item);
    }
}
