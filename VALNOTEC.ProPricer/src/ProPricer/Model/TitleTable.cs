/*
 * Models a title table as a uniquely named library entity that owns a title collection, a parent
 * folder and a sort type held in an edit-aware data buffer. UpdateContent copies data in from
 * TitleTableData and PushContent copies it back out. Folder and sort type move in either direction
 * only when the master data flag is set, and the folder travels as an id that is resolved against
 * the owning library's folders. Modification tracking raises the master flag when the working
 * buffer differs from the edit context's original buffer.
 */
using System;
using System.Diagnostics;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a title table in ProPricer.
    /// </summary>
    [BODescriptorType(typeof(TitleTable.Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.Table))]
    public sealed partial class TitleTable
        : UniqueNamedEntity<Library, TitleTableCollection, TitleTable, TitleTableData, TitleTableDataBuffer, BOEditContext<TitleTableDataBuffer>>.BMObject,
          IStandardObject, IFolderItem, ICopyProcessor<TitleTable, TitleTableCopyOptions>, ICopyable<TitleTable>, IAccessTagTarget, IAccessTagNode
    {
        /// <summary>
        /// The title collection field; the Elements property resolves titles through the sub-entity
        /// manager instead of reading this field.
        /// </summary>
        internal TitleCollection elements;

        private TitleTable()
        {
        }

        #region SubEntityManager

        /// <summary>
        /// Assumes the parent collection's manager is a TitleTableManager; any other manager type
        /// makes the cast throw.
        /// </summary>
        internal TitleTableManager SubEntityManager
        {
            [DebuggerStepThrough]
            get { return (TitleTableManager)parentCollection.Manager; }
        }

        #endregion

        #region Overrides

        protected override bool CanLoadContentCore()
        {
            // Content can be loaded only while the content lock is held.
            return IsContentLocked();
        }

        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            BOStandardDataBuffer.InitializeNew(dataBuffer);

            // Set after the standard buffer initialization, so a new table starts with alphabetic
            // sorting.
            dataBuffer.SortType = SummaryFieldSortType.Alphabetic;
        }

        protected override void UpdateContent(TitleTableData source)
        {
            base.UpdateContent(source);
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);

            if (source.dataFlags[CoreDataFlags.Master])
            {
                // A null FolderId leaves the table with no folder; any other id is resolved
                // through ParentLibrary.Folders.
                dataBuffer.ParentFolder = (source.FolderId == null) ? null : ParentLibrary.Folders.Resolve(source.FolderId.Value);
                dataBuffer.SortType = source.SortType;
            }
        }

        protected override void PushContent(TitleTableData target)
        {
            base.PushContent(target);
            BOStandardDataBuffer.PushContent(dataBuffer, target);

            if (target.dataFlags[CoreDataFlags.Master])
            {
                // When the table has no folder, the target's FolderId is not written at all.
                if (dataBuffer.ParentFolder != null)
                    target.FolderId = dataBuffer.ParentFolder.Id;
                target.SortType = dataBuffer.SortType;
            }
        }

        private static bool MasterDataEquals(TitleTableDataBuffer x, TitleTableDataBuffer y)
        {
            // The folder is compared with ==, and sort type and the standard buffer fields are
            // compared as well.
            return BOStandardDataBuffer.Equals(x, y) &&
                x.ParentFolder == y.ParentFolder &&
                x.SortType == y.SortType;
        }

        protected override void UpdateModificationFlags()
        {
            base.UpdateModificationFlags();

            // The master flag is set whenever the standard fields, the folder or the sort type
            // differ from the original buffer.
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        #endregion

        #region Data Flags

        /// <summary>
        /// All is redefined here as master data plus access tags.
        /// </summary>
        internal sealed new class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
            internal new const CoreDataFlags All = CoreDataFlags.Master | AccessTags;
        }

        #endregion
    }
}
