/*
 * Tracks which library products are assigned to a proposal, and on save builds each assignment's
 * root material from the chosen product's main assembly. The collection keeps a product-keyed
 * index next to its base item storage, kept in step by the add and remove overrides and by each
 * item's UpdateIndexes. Find and the unique-key check both refresh indexes through EditManager
 * before searching, so edits still in progress are taken into account. Each assignment holds its
 * product in a data buffer and copies it to and from ProductAssignmentData by id. The edit context
 * carries the ProcessRootAssembly flags that OnSave reads when a product is new or changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Replication;
using VALNOTEC.ProPricer.Model.General;
using Material = VALNOTEC.ProPricer.Model.General.Material;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using System.Windows.Forms;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.Core.EditContexts;

namespace VALNOTEC.ProPricer.Model
{
    #region Collection - ProductAssignmentCollection

    /// <summary>
    /// A collection of <see cref="ProductAssignment"/> objects in a <see cref="Proposal"/>.
    /// </summary>
    public sealed class ProductAssignmentCollection : BusinessEntity<Proposal, ProductAssignmentCollection, ProductAssignment, ProductAssignmentData, ProductAssignmentDataBuffer, ProductAssignmentEditContext>.BMCollection
    {
        /// <summary>
        /// Index from product reference to assignments. It is built in CoreInitializeItemStorage,
        /// so it is null before storage is initialized. It is internal because
        /// ProductAssignment.ValidateUniqueKeyRule searches it directly.
        /// </summary>
        internal BOKeyIndex<Product, ProductAssignment> productIndex;
        #region Construction

        private ProductAssignmentCollection() { }

        #endregion

        #region Overrides

        #region Security

        /// <inheritdoc />
        protected override PermissionSet GetPermissionsCore()
        {
            // Effective permissions combine the base set with those granted for
            // Proposal_ProductInfo; ProductAssignment derives its own permissions the same way.
            return Core.Security.SecurityDescriptor.DerivePermissions(
                base.GetPermissionsCore(),
                ComponentContext.GetPermissions(SecurityTarget.Proposal_ProductInfo)
            );
        }

        #endregion

        #region Item Storage

        /// <inheritdoc />
        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);

            // The shared controller lets the index read each item's key from its data buffer and
            // store the item's handle in productIndexHandle.
            this.productIndex = new BOKeyIndex<Product, ProductAssignment>(ProductIndexController.Instance);
        }

        /// <inheritdoc />
        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();

            // Empties the index together with the base storage, so no stale entries survive a
            // clear.
            this.productIndex.Clear();
        }

        /// <inheritdoc />
        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();

            // TrimToZero releases the index's storage as well as its entries, matching disposal of
            // the base storage.
            this.productIndex.TrimToZero();
        }

        #endregion

        #region Items

        #region Index Updating

        /// <inheritdoc />
        protected override void CoreAddItem(ProductAssignment item)
        {
            base.CoreAddItem(item);

            // Runs after the base add, so the index only ever holds items the collection holds.
            this.productIndex.Add(item);
        }

        /// <inheritdoc />
        protected override void CoreRemoveItem(ProductAssignment item)
        {
            base.CoreRemoveItem(item);

            // Removing the item from the index too keeps Find and the unique-key check from
            // returning a removed item.
            this.productIndex.Remove(item);
        }

        #endregion

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Finds a child <see cref="ProductAssignment"/> object by its <see cref="ProductAssignment.Product"/> property.
        /// </summary>
        /// <param name="product">The <see cref="ProductAssignment.Product"/> referencing the
        /// <see cref="ProductAssignment"/> object to find in this collection.</param>
        /// <returns>The item with the specified product, or <c>null</c> if it could not be found.</returns>
        public ProductAssignment Find(Product product)
        {
            using (OpenAccessibleScope())
            {
                // During an edit, a buffered product may differ from the key the index last saw;
                // updating first makes the search reflect the pending change.
                if (this.IsEditing())
                {
                    EditManager.UpdateIndexes(this);
                }

                // Several items can share a product until validation rejects the duplicate, so
                // FindAll may yield more than one match.
                var items = this.productIndex.FindAll(product);

                foreach (var x in items)
                {
                    // Returns the first match only; when the sequence is empty the loop falls
                    // through to null.
                    return x;
                }

                return null;
            }
        }

        #endregion

        #region Utility Types

        #region ProductIndexController

        /// <summary>
        /// Tells the index how to key and track assignments. An item with no data buffer has a null
        /// key, which hashes to 0. Keys match by reference, so two distinct Product instances count
        /// as different keys even if they are equal in other ways.
        /// </summary>
        private sealed class ProductIndexController : IBOKeyIndexController<Product, ProductAssignment>
        {
            public static readonly ProductIndexController Instance = new ProductIndexController();

            private ProductIndexController() { }

            public BOKeyIndex<Product, ProductAssignment>.Handle GetHandle(ProductAssignment item)
            {
                return item.productIndexHandle;
            }

            public void SetHandle(ProductAssignment item, BOKeyIndex<Product, ProductAssignment>.Handle value)
            {
                item.productIndexHandle = value;
            }

            public Product GetKey(ProductAssignment item)
            {
                return (item.DataBuffer == null ? null : item.DataBuffer.Product);
            }

            public int GetHashCode(Product key)
            {
                return (key == null ? 0 : key.GetHashCode());
            }

            public bool Equals(Product x, Product y)
            {
                return ReferenceEquals(x, y);
            }
        }

        #endregion

        #endregion
    }
    #endregion

    #region SimpleClasses - ProductAssignment

    /// <summary>
    /// Represents the assignment of a <see cref="Product"/> to a
    /// <see cref="Proposal"/>, along with other things such as parts and materials processing options.
    /// </summary>
    [BODescriptorType(typeof(ProductAssignment.Descriptor))]
    [BMObjectIsLockable(false)]
    public sealed class ProductAssignment : BusinessEntity<Proposal, ProductAssignmentCollection, ProductAssignment, ProductAssignmentData, ProductAssignmentDataBuffer, ProductAssignmentEditContext>.BMObject, ILibraryReferenceContainer, INameProvider
    {
        /// <summary>
        /// Root material assignment of this product. RootAssembly loads the proposal's materials
        /// when it is null, and OnSave uses it right after AddNewCore. Deletion and disposal of
        /// this assignment pass it on.
        /// </summary>
        internal MaterialAssignment rootMaterial;

        /// <summary>
        /// Position of this item in the parent's product index, read and written only through
        /// ProductIndexController.
        /// </summary>
        internal BOKeyIndex<Product, ProductAssignment>.Handle productIndexHandle;
        #region Construction

        private ProductAssignment() { }

        #endregion

        #region Overrides

        #region Validation

        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            // Refreshes the whole collection so other items' unsaved product changes are indexed
            // before the duplicate search.
            EditManager.UpdateIndexes(this.parentCollection);

            var items = this.parentCollection.productIndex.FindAll(DataBuffer.Product);

            foreach (var x in items)
            {
                // Any other item holding the same product instance makes the key non-unique. For
                // example, if two assignments reference one Product, each fails when validated.
                if (x != this)
                {
                    sender.SetErrorInfo(this, ref errorInfo);

                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Updating

        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();

            // Re-keys this item after the base update, so a changed product moves to its new index
            // slot.
            this.parentCollection.productIndex.Update(this);
        }

        #endregion

        #region Security

        /// <inheritdoc />
        protected override PermissionSet GetPermissionsCore()
        {
            return Core.Security.SecurityDescriptor.DerivePermissions(
                base.GetPermissionsCore(),
                ComponentContext.GetPermissions(SecurityTarget.Proposal_ProductInfo)
            );
        }

        #endregion

        #region Editing

        /// <inheritdoc />
        protected override void EnsureCanEdit()
        {
            base.EnsureCanEdit();

            // This is needed to validate the data until complete structural information is loaded; else
            // might fail when checking unique key (in case of insertion)
            this.Parent.Materials.EnsureIsLoaded();
        }

        internal override void EnsureCanDelete()
        {
            base.EnsureCanDelete();

            // This is needed to validate the data until complete structural information is loaded; else
            // might fail when checking unique key (in case of insertion)
            this.Parent.Materials.EnsureIsLoaded();
        }

        #endregion

        #region DTO Transfer

        /// <inheritdoc />
        protected override void UpdateContent(ProductAssignmentData source)
        {
            // The product is only copied when the master part of the record is present. Its id is
            // resolved through the library manager into a Product instance, which is the reverse
            // of PushContent writing the id.
            if (source.dataFlags[CoreDataFlags.Master])
            {
                this.dataBuffer.Product = LibraryEntityManager.Product.Resolve(source.ProductId);
            }

        }

        /// <inheritdoc />
        protected override void PushContent(ProductAssignmentData target)
        {
            if (target.dataFlags[CoreDataFlags.Master])
            {
                // Only the id is stored in the record, so a later UpdateContent resolves it back
                // to a library product.
                target.ProductId = this.dataBuffer.Product.Id;
            }

        }

        #endregion

        #region Editing

        /// <inheritdoc />
        protected override void UpdateModificationFlags()
        {
            // Marks master data modified when the buffered product is a different reference from
            // the one held when the edit began.
            this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
        }

        #endregion

        #region Transactional

        /// <inheritdoc />
        protected override void OnSave(Data.Transaction transaction)
        {
            // Base save runs first, then the root material is rebuilt only for a new assignment or
            // a changed product.
            base.OnSave(transaction);

            // Check if we have a product change
            if (this.IsNew() || this.editContext.OriginalDataBuffer.Product != this.dataBuffer.Product)
            {
                // Delete the existing root assembly
                if (!this.IsNew())
                {
                    // An existing assignment already has a root material for the old product,
                    // which has to go before a new one replaces it.
                    this.rootMaterial.Delete(this.editContext);
                }

                // Add and initialize the new root assembly, assuming the ProcessRootAssembly flag is set
                if (this.editContext.ProcessRootAssembly)
                {
                    // Adds the new root material within the same edit context; rootMaterial is
                    // used on the next lines.
                    this.ParentProposal.Materials.AddNewCore(this.editContext, this);

                    try
                    {
                        // The new root takes the product's main assembly, and its ProcessElements
                        // comes from the edit context flag.
                        this.rootMaterial.Material = this.Product.MainAssembly;
                        this.rootMaterial.ProcessElements = this.editContext.ProcessRootAssemblyElements;

                        this.rootMaterial.EndEdit(this.editContext);
                    }
                    catch
                    {
                        // On any failure the half-built root is rolled back in the same edit
                        // context, and the exception is rethrown so the save fails.
                        this.rootMaterial.CancelEdit(this.editContext);

                        throw;
                    }
                }
            }
        }

        #endregion

        #region Deletion

        /// <inheritdoc />
        protected override void OnDelete(Data.Transaction transaction)
        {
            // Child content goes first, so the root material is removed before the base deletes
            // this assignment.
            this.DeleteChildContent(transaction);
            base.OnDelete(transaction);
        }

        /// <inheritdoc />
        protected override void DeleteChildContent(IUndoContext undoContext)
        {
            base.DeleteChildContent(undoContext);
            // Passes the root material along with the undo context, so its removal can be undone
            // together with this assignment.
            CoreComponent.DeleteChildContent(this.rootMaterial, undoContext);
        }

        #endregion

        #region Disposal

        /// <inheritdoc />
        protected override void DisposeChildContent()
        {
            base.DisposeChildContent();
            // Disposes the root material after the base child content.
            CoreComponent.Dispose(this.rootMaterial);
        }
        #endregion

        #endregion

        /// <summary>
        /// Master data is only the product, compared by reference, the same rule the index uses.
        /// </summary>
        private static bool MasterDataEquals(ProductAssignmentDataBuffer x, ProductAssignmentDataBuffer y)
        {
            return ReferenceEquals(x.Product, y.Product);
        }

        #region Validation Rules

        /// <inheritdoc />
        protected override BOValidationRule[] GetValidationRules()
        {
            // Every instance returns the same static array: product required and product unique
            // within the collection.
            return Rules.GetRules();
        }

        #endregion

        #region Fields & Properties

        /// <summary>
        /// Gets/sets the product reference.
        /// </summary>
        public Product Product
        {
            // Reads and writes go through the shared property descriptor, which works on
            // dataBuffer.Product.
            get { return ProductAssignment.Properties.ProductProperty.GetDescriptor().GetValue(this); }
            set { ProductAssignment.Properties.ProductProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// The root assembly for the product.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MaterialAssignment RootAssembly
        {
            get
            {
                using (OpenAccessibleScope())
                {
                    // Lazy: when no root is known yet, it checks that content can be loaded and
                    // then loads the proposal's materials. If loading does not set rootMaterial,
                    // null is returned.
                    if (this.rootMaterial == null)
                    {
                        EnsureStateCondition(this.CanLoadContent());
                        this.Parent.Materials.EnsureIsLoaded();
                    }
                }

                return this.rootMaterial;
            }
        }

        /// <summary>
        /// Gets or sets whether the processing of root assembly must be done.
        /// </summary>
        public bool ProcessRootAssembly
        {
            // Reads false when there is no edit context; the setter needs an open edit context.
            get { return this.editContext != null && this.editContext.ProcessRootAssembly; }
            set { this.editContext.ProcessRootAssembly = value; }
        }

        /// <summary>
        /// Gets or sets whether the root assembly elements must be processed or not.
        /// </summary>
        public bool ProcessRootAssemblyElements
        {
            // Read by OnSave as the new root's ProcessElements value.
            get { return this.editContext != null && this.editContext.ProcessRootAssemblyElements; }
            set { this.editContext.ProcessRootAssemblyElements = value; }
        }

        #endregion

        #region Explicit Implementations - ILibraryReferenceContainer

        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            // Hands the buffered product to the resolver, which is the only library reference this
            // object holds.
            resolver.Resolve(this.dataBuffer.Product);
        }

        #endregion

        #region Explicit Implementations - INameProvider

        string INameProvider.Name
        {
            // The display name comes from the product via GetNameOrDefault.
            get { return this.Product.GetNameOrDefault(); }
        }

        #endregion

        #region Utility Types

        #region Descriptor

        /// <summary>
        /// Maps PropertyIds.Product to the shared Product descriptor and leaves every other id to
        /// the base descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Product)
                {
                    return Properties.ProductProperty.GetDescriptor();
                }

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #endregion

        #region Nested Types

        #region Validation Rules

        /// <summary>
        /// Defines the validation rules assigned to <see cref="ProductAssignment"/> business objects.
        /// </summary>
        public abstract class Rules
        {
            #region Fields

            /// <summary>
            /// Built once and shared by all assignments; both rules use the same Product
            /// descriptor.
            /// </summary>
            static readonly BOValidationRule[] rules = new BOValidationRule[]
            {
                new BORequiredPropertyRule(Properties.ProductProperty.GetDescriptor()),
                new BOUniqueKeyRule<Product>(Properties.ProductProperty.GetDescriptor())
            };

            #endregion

            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }

            protected Rules() { }
        }

        #endregion

        #region Property Descriptors

        /// <summary>
        /// Defines the property descriptors associated with the properties of a <see cref="ProductAssignment"/> object.
        /// </summary>
        public abstract new class Properties : BusinessObject.Properties
        {
            /// <summary>
            /// Represents the <see cref="ProductAssignment.Product"/> property.
            /// </summary>
            public sealed class ProductProperty : BOReferencePropertyDescriptor<ProductAssignment, Product>
            {
                #region Descriptor

                /// <summary>
                /// One descriptor instance serves all assignments, so it holds no per-object state.
                /// </summary>
                private static readonly ProductProperty sharedDescriptor = new ProductProperty();

                [DebuggerStepThrough]
                public static ProductProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ProductProperty()
                    : base(PropertyIds.Product)
                {
                }

                #endregion

                #region Overrides

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    // The product is always required, whatever the component context.
                    return true;
                }

                protected override BOPropertyValue<Product> CoreGetValue(ProductAssignment component)
                {
                    // Reads straight from the data buffer, with no loading or index update.
                    return component.dataBuffer.Product;
                }

                protected override void CoreSetValue(ProductAssignment component, BOPropertyValue<Product> value)
                {
                    // Writes only the buffer; the index follows once UpdateIndexes runs.
                    component.dataBuffer.Product = value.Value;
                }

                #endregion
            }
        }

        #endregion

        #endregion
    }
    #endregion
}
