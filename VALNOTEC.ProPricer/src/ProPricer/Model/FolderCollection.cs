/*
 * Holds a library's folders. New folders are created either at root level for a category or under
 * an existing parent folder, and both paths go through AddNewCore. Queries filter lazily by
 * category and parent, and name lookup uses the name index. Deletion is ordered so that parent
 * links are respected. Permission checks apply only when the owning library is global.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
    using System.Collections.Generic;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Managers;
    using VALNOTEC.ProPricer.Model.General;
    using System.Linq;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core;


    public sealed class FolderCollection : NamedEntity<Library, FolderCollection, Folder, FolderData, FolderDataBuffer, BOEditContext<FolderDataBuffer>>.BMCollection
    {
        internal new FolderManager Manager { get { return (FolderManager)base.Manager; } }

        private FolderCollection() { }

        public Folder AddNew(FolderCategory category, IEditClient client = null)
        {
            // Undefined is rejected, and a global category may only be added to a collection whose
            // parent library is global.
            if (category == FolderCategory.Undefined)
                throw new ArgumentOutOfRangeException("category");
            if (category.IsGlobal() && !this.Parent.IsGlobal)
                throw new NotSupportedException();
            return AddNewCore(client, category);
        }

        public Folder AddNew(Folder parentFolder, IEditClient client = null)
        {
            if (parentFolder == null) throw new ArgumentNullException("parentFolder");
            return AddNewCore(client, parentFolder);
        }

        public IEnumerable<Folder> GetItems(FolderCategory category, bool unrestricted = false)
        {
            // Lazy filter; the unrestricted flag is passed straight to Items.
            return Items(unrestricted).Where(item => item.Category == category);
        }

        public IEnumerable<Folder> GetRootItems(FolderCategory category, bool unrestricted = false)
        {
            // A root folder is one with no parent folder.
            return GetItems(category, unrestricted).Where(item => item.ParentFolder == null);
        }

        public Folder Find(string name, FolderCategory category, Folder parentFolder)
        {
            using (var scope = this.OpenAccessibleScope())
            {
                // Only the UpdateIndexes call depends on the if; the search runs in every case.
                // Refreshing first lets folders with pending edits be found. The first name match
                // with the same category and the same parent reference wins, and a null parent
                // matches root folders.
                if (IsEditing())
                    this.EditManager.UpdateIndexes(this); foreach (var folder in this.nameIndex.FindAll(name)) { if (folder.Category == category && folder.ParentFolder == parentFolder) return folder; } return null;
            }
        }

        protected override void Delete(IReadOnlyList<Folder> items)
        {
            // Deleted items are ordered by DependenceOrder, with each folder's parent as its only
            // dependency.
            base.Delete(items.DependenceOrder(FolderDependency));
        }

        private static IEnumerable<Folder> FolderDependency(Folder folder)
        {
            if (folder.ParentFolder != null) return Iterators.Single(folder.ParentFolder);
            return Iterators.Empty<Folder>();
        }

        /// <summary>
        /// Security is applied only when the parent library is global.
        /// </summary>
        internal bool ApplySecurity() { return this.Parent.IsGlobal; }

        protected override PermissionSet GetPermissionsCore()
        {
            // Non-global libraries get the fixed PermissionSet.Collection instead of a security
            // lookup.
            return this.ApplySecurity() ? SecurityManager.GetPermissions(SecurityTarget.Folder, GetSecurityContext()) : PermissionSet.Collection;
        }

        protected override void DemandAddPermission(object state)
        {
            // When the state is a Folder, Add permission is demanded on that folder itself rather
            // than on the collection.
            var folder = state as Folder;
            if (folder != null)
                folder.DemandModifyPermission(PermissionSet.Add);
            else base.DemandAddPermission(state);
        }
    }
}
