/*
 * Replicates the folders of a library into the replicator's target library. A source folder is
 * matched to a target folder by name, category and the parent folder as resolved in the target.
 * When no match exists, a folder of the same category is created and filled from the exported
 * source content. ProcessItems is empty and IsSelected returns false, so child items are never
 * processed and a folder is never reported as selected.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal sealed class FolderReplicator :
        LibraryEntityReplicator<Library, Folder>
    {
        /// <summary>
        /// Being private, this constructor cannot be called with new from outside the class.
        /// </summary>
        private FolderReplicator()
        {
        }

        protected override string GetItemIdentification(Folder item)
        {
            return item.Name;
        }

        protected override IBusinessObjectCollection<Folder> GetCollection(Library parent)
        {
            return parent.Folders;
        }

        public override bool IsSelected(Folder source)
        {
            return false;
        }

        protected override void ProcessItems(Library sourceParent, Library targetParent, bool userSelected)
        {
        }

        protected override BOManager<Folder> GetManager(LibraryEntityManager container)
        {
            return container.Folder;
        }

        protected override Library ResolveParent(Library source)
        {
            // Every folder, whatever its source library, goes into the replicator's target
            // library.
            return Replicator.Target;
        }

        /// <summary>
        /// The parent folder is resolved into the target first, so that two folders with the same
        /// name and category under different parents are kept apart.
        /// </summary>
        protected override IBusinessObject FindTarget(Folder source, Library targetParent)
        {
            var parentFolder = Services.Folder.Resolve(source.ParentFolder);
            return targetParent.Folders.Find(source.Name, source.Category, parentFolder);
        }

        protected override Folder AddNew(Folder source, Library targetParent)
        {
            // Only the category is set here, and the name and the rest of the content come later
            // from ImportContent.
            return targetParent.Folders.AddNew(source.Category);
        }

        protected override void ImportContent(Folder source, Folder target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            // The exported parent id belongs to the source library and is mapped to the matching
            // target folder before the import.
            dto.ParentFolderId = ResolveId(dto.ParentFolderId);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override int GetNameMaxLength(Folder item)
        {
            return Folder.NameProperty.GetDescriptor().GetMaxLength(item);
        }
    }
}
