/*
 * A named, foldered library entity holds master data (name, description, original name, parent
 * folder) and a collection of elements keyed by resource group. UpdateContent and PushContent move
 * data between the CerTableData transfer object and the edit buffer, and the original name and
 * folder are copied only when the Master flag is set. UpdateModificationFlags compares the working
 * buffer with the edit context's original buffer to decide whether master data changed. Public
 * properties reach the buffer through shared property descriptors, which the nested Descriptor
 * also hands out by property id. Copying can replace content, merge elements by resource group, or
 * both.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.BusinessEntity;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.Core.Collections;
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a CER table.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The CER table is a <see cref="Table"/> that contains a collection of <see cref="CerTableElement"/>s,
    /// each identified by its <see cref="ResourceGroup"/>.
    /// </para>
    /// </remarks>
    [BODescriptorType(typeof(CerTable.Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.Table))]
    public sealed class CerTable
        : UniqueNamedEntity<Library, CerTableCollection, CerTable, CerTableData, CerTableDataBuffer, BOEditContext<CerTableDataBuffer>>.BMObject,
            ITable,
            ICopyProcessor<CerTable, CerTableCopyOptions>,
            ICopyable<CerTable>,
            IFolderItem,
            IAccessTagTarget
    {
        internal CerTableElementCollection elements;

        private CerTable()
          : base()
        {

        }

        /// <summary>
        /// Casts the owning collection's manager; an entity whose collection has any other manager
        /// type would throw InvalidCastException here, and Elements depends on this cast.
        /// </summary>
        internal CerTableManager SubEntityManager
        {
            get { return (CerTableManager)this.parentCollection.Manager; }
        }

        #region Abstract Implementations

        protected override void OnInitializeNew()
        {
            // The standard buffer fields are initialised before the base class's own new-entity
            // setup runs.
            BOStandardDataBuffer.InitializeNew(this.dataBuffer);

            base.OnInitializeNew();
        }

        protected override void UpdateContent(CerTableData source)
        {
            BOStandardDataBuffer.UpdateContent(this.dataBuffer, source);

            // Without the Master flag, OriginalName and ParentFolder keep whatever the buffer
            // already held.
            if (source.dataFlags[CoreDataFlags.Master])
            {
                this.dataBuffer.OriginalName = source.OriginalName;
                // A null FolderId means the table sits at root level, so the buffer's folder
                // becomes null; otherwise the id is resolved through the parent library's folders.
                this.dataBuffer.ParentFolder = source.FolderId.HasValue ? this.ParentLibrary.Folders.Resolve(source.FolderId.Value) : null;
            }

            base.UpdateContent(source);
        }

        protected override void PushContent(CerTableData target)
        {
            BOStandardDataBuffer.PushContent(this.dataBuffer, target);

            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.OriginalName = this.dataBuffer.OriginalName;

                // FolderId is assigned only when a folder is set, so a root-level table leaves the
                // DTO's FolderId as it was.
                if (this.dataBuffer.ParentFolder != null)
                    target.FolderId = this.dataBuffer.ParentFolder.Id;
            }

            base.PushContent(target);
        }

        protected override void UpdateModificationFlags()
        {
            // The Master flag is raised when the folder or any standard buffer field differs from
            // the snapshot taken at the start of the edit.
            this.editContext.SetModificationFlags(CoreDataFlags.Master,
                !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));

            base.UpdateModificationFlags();
        }

        private static bool MasterDataEquals(CerTableDataBuffer x, CerTableDataBuffer y)
        {
            // Folders are compared with ==, and the remaining standard fields are compared by
            // BOStandardDataBuffer.Equals.
            return x.ParentFolder == y.ParentFolder
                && BOStandardDataBuffer.Equals(x, y);
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            // Returns the one static array shared by every instance: Name is required and must be
            // unique.
            return rules;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// The name of this instance.
        /// </summary>
        public String Name
        {
            // Reads and writes go through the shared descriptor, which reaches dataBuffer.Name
            // through CoreGetValue and CoreSetValue.
            get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// The description of this instance.
        /// </summary>
        public String Description
        {
            get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
            set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Gets the category of object this item can be stored within.
        /// </summary>
        public FolderCategory ParentFolderType
        {
            get { return FolderCategory.CerTable; }
        }

        /// <summary>
        /// The parent folder for this instance.
        /// </summary>
        /// <remarks>
        /// If the parent folder is <see langword="null"/>, then this item is located at the root level.
        /// </remarks>
        public Folder ParentFolder
        {
            // ParentFolderProperty comes from a base type; its descriptor is also returned by
            // Descriptor for PropertyIds.ParentFolder.
            get { return ParentFolderProperty.GetDescriptor().GetValue(this); }
            set { ParentFolderProperty.GetDescriptor().SetValue(this, value); }
        }

        //access tag
        public AccessTagSet AccessTags
        {
            get { return CoreGetAccessTags(); }
        }

        public void SetAccessTags(SetBuffer<AccessTag> accessTags)
        {
            CoreSetAccessTags(accessTags);
        }
        #endregion

        #region Public Members
        public void CopyTo(CerTable target)
        {
            this.DoCopyTo(target, CerTableCopyOptions.Default);
        }

        public void CopyTo(CerTable target, CerTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<CerTable, CerTableCopyOptions>.CopyTo(CerTable target, CerTableCopyOptions options)
        {
            // If neither content nor elements are requested, the target is left untouched.
            if (!options.Content && !options.Elements)
                return;

            if (options.Content)
            {
                if (options.Elements)
                {
                    // When content and elements are both copied, target elements are kept only
                    // where the source has an element with the same resource group that passes the
                    // filter. For example, with source {A, B}, target {A, C} and a filter that
                    // rejects A, both A and C are deleted from the target, and B is added below.
                    target.Elements.Delete(targetElement =>
                    {
                        var originalElement = this.Elements.Find(targetElement.ResourceGroup);

                        return originalElement == null ? true : options.ElementFilter != null && !options.ElementFilter(originalElement);
                    });
                }
                else
                {
                    // Copying content without elements leaves the target with no elements at all.
                    target.Elements.DeleteAll();
                }

                var data = this.ExportContent();

                // The source's original name is cleared so that it is not imported into the
                // target.
                data.OriginalName = null;

                target.ImportContent(data, CoreDataFlags.None);
            }

            if (options.Elements)
            {
                var fromData = this.Elements.ItemsToCopy();

                // The filter limits which source elements are written, matching the deletion rule
                // above.
                if (options.ElementFilter != null)
                    fromData = fromData.Where(options.ElementFilter);

                foreach (var fromElement in fromData)
                {
                    // Elements are matched by resource group; an existing target element is edited
                    // in place, and a missing one is created.
                    var toElement = target.Elements.Find(fromElement.ResourceGroup);

                    if (toElement == null)
                    {
                        toElement = target.Elements.AddNew();
                    }
                    else
                    {
                        // Only an existing element gets an explicit BeginEdit; both branches end
                        // in EndEdit.
                        toElement.BeginEdit();
                    }

                    try
                    {
                        fromElement.CopyTo(toElement);

                        toElement.EndEdit();
                    }
                    catch
                    {
                        // Only the failing element's edit is cancelled before rethrowing; elements
                        // copied in earlier iterations keep their changes.
                        toElement.CancelEdit();

                        throw;
                    }
                }
            }
        }
        #endregion

        #region Collections
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public CerTableElementCollection Elements
        {
            // The collection is resolved through the manager on every access.
            [DebuggerStepThrough]
            get { return this.SubEntityManager.Element.ResolveCollection(this); }
        }
        #endregion

        #region Data Flags

        internal new sealed class DataFlags
            : BusinessEntity.DataFlags
        {
            internal new const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
            /// <summary>
            /// All combines the master and access-tag flags.
            /// </summary>
            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags;
        }
        #endregion
        #region Descriptor

        private sealed class Descriptor
            : RateTable.Descriptor
        {
            /// <summary>
            /// Name, Description and ParentFolder map to this class's descriptors; every other id
            /// falls through to the RateTable descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return Properties.NameProperty.GetDescriptor();

                if (propertyId == PropertyIds.Description)
                    return Properties.DescriptionProperty.GetDescriptor();

                if (propertyId == PropertyIds.ParentFolder)
                    return ParentFolderProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }
        #endregion
        #region Properties
        public new sealed class Properties
            : BusinessObject.Properties
        {
            private Properties()
            {

            }

            public sealed class NameProperty
                : BONamePropertyDescriptor<CerTable>
            {
                [DebuggerStepThrough]
                public static NameProperty GetDescriptor() { return sharedDescriptor; }

                private NameProperty()
                    : base()
                {

                }

                protected override BOPropertyValue<String> CoreGetValue(CerTable component)
                {
                    return component.dataBuffer.Name;
                }

                protected override void CoreSetValue(CerTable component, BOPropertyValue<String> value)
                {
                    // Only value.Value is stored in the buffer.
                    component.dataBuffer.Name = value.Value;
                }

                /// <summary>
                /// There is one shared descriptor per property type; GetDescriptor always returns
                /// this instance.
                /// </summary>
                private static readonly NameProperty sharedDescriptor = new NameProperty();
            }

            public sealed class DescriptionProperty
                : BODescriptionPropertyDescriptor<CerTable>
            {
                [DebuggerStepThrough]
                public static DescriptionProperty GetDescriptor() { return sharedDescriptor; }

                private DescriptionProperty()
                    : base()
                {

                }

                protected override BOPropertyValue<String> CoreGetValue(CerTable component)
                {
                    return component.dataBuffer.Description;
                }

                protected override void CoreSetValue(CerTable component, BOPropertyValue<String> value)
                {
                    component.dataBuffer.Description = value.Value;
                }

                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
            }
        }
        #endregion
        #region Rules

        /// <summary>
        /// Both rules use the same Name descriptor, so validation checks for presence and
        /// uniqueness on the same value.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
            new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),

            new BOUniqueNameRule(Properties.NameProperty.GetDescriptor())
        };
        #endregion
    }
}
