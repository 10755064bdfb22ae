/*
 * Exposes the material libraries of a Library as a read-only virtual collection. Position 0 holds
 * the common library, and each following position holds the material library of the product at the
 * previous index. It keeps no item storage: counting, positional access and enumerator validation
 * are all delegated to the product collection. Adding, deleting and undeleting throw
 * NotSupportedException. Initialize must run before use.
 */
using System;
using System.Collections.Generic;


using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using Workspace = VALNOTEC.ProPricer.Model.Workspace;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class MaterialLibraryCollection
        : BusinessObjectCollection, IBusinessObjectCollection<MaterialLibrary>, ICoreEnumerable<MaterialLibrary>
    {
        #region Construction/Dispoal

        private MaterialLibraryManager manager;
        internal MaterialLibrary commonLibrary;
        private ProductCollection products;
        internal MaterialLibraryManager Manager
        {
            get { return manager; }
        }

        protected override PermissionSet GetPermissionsCore()
        {
            return PermissionSet.Default;
        }

        /// <summary>
        /// The manager must be stored first, because Parent reads manager.Parent and the common
        /// library's constructor takes its id from this collection's Parent. The products reference
        /// is captured from Parent.
        /// </summary>
        internal void Initialize(MaterialLibraryManager manager)
        {
            this.manager = manager;
            BeginInitialize();
            this.commonLibrary = new MaterialLibrary(this);
            this.products = Parent.Products;
            SetStateFlags(StateFlags.Loaded, true);
            EndInitialize();
        }

        #endregion


        #region Library Prop Impl

        public Library Parent
        {
            get { return manager.Parent; }
        }

        #endregion


        #region Parent Prop Impl

        protected override CoreObject GetParentObject()
        {
            return Parent;
        }

        #endregion


        #region General Prop Impl

        public MaterialLibrary CommonLibrary
        {
            get { return commonLibrary; }
        }

        #endregion


        #region Data Collection Prop Impl

        /// <summary>
        /// One slot for the common library plus one per product. For example, 4 products give 5.
        /// </summary>
        internal override int CoreCount
        {
            get { return 1 + products.CoreCount; }
        }

        #endregion


        #region Access Methods

        /// <summary>
        /// Hidden entries are skipped by passing HiddenCount to the enumerator unless includeHidden
        /// is set. Unless unrestricted is set, libraries the user cannot access are filtered out as
        /// the enumeration advances.
        /// </summary>
        public IEnumerable<MaterialLibrary> Items(
            bool unrestricted = false,
            bool includeHidden = false)
        {
            using (CoreEnumerator<MaterialLibrary> e =
                this.GetSafeEnumerator<MaterialLibrary>(includeHidden ? 0 : HiddenCount))
            {
                while (e.MoveNext())
                {
                    if (unrestricted || e.Current.IsUserAccessible())
                        yield return e.Current;
                }
            }
        }

        /// <summary>
        /// Membership is decided by whether the item's ParentCollection is this instance. A null
        /// item returns false.
        /// </summary>
        public bool Contains(MaterialLibrary item)
        {
            using (Workspace.SynchronizationScope scope = OpenAccessibleScope())
            {
                return item != null
                    && object.ReferenceEquals(item.ParentCollection, this);
            }
        }

        /// <summary>
        /// The common library matches only its localized name, compared exactly. Any other name
        /// goes to the products, and the result is null when no product has that name.
        /// </summary>
        public MaterialLibrary Find(string name)
        {
            using (Workspace.SynchronizationScope scope = OpenAccessibleScope())
            {
                if (name == commonLibrary.Name)
                    return commonLibrary;

                return products.Find(name)?.MaterialLibrary;
            }
        }

        #endregion


        #region IParentContent Members

        public override bool IsParentContent()
        {
            return false;
        }

        #endregion


        #region Collection Impl

        protected override bool IsAddableCore()
        {
            return false;
        }

        #endregion


        #region Other Methods

        /// <summary>
        /// Replaces the product in the event arguments with its material library, so listeners see
        /// material libraries rather than products. A null item is passed through unchanged.
        /// </summary>
        internal void ProductCollectionChanged(CoreCollectionChangedEventArgs e)
        {
            if (e.Item != null)
                e.Item = ((Product)e.Item).materialLibrary;
            ContentChanged(e);
        }

        internal MaterialLibrary Resolve(EntityId id)
        {
            return manager.Resolve(id);
        }

        /// <summary>
        /// Index 0 returns the common library. Any other index is shifted down by one into the
        /// products, so index 2 returns the material library of product 1.
        /// </summary>
        internal MaterialLibrary CoreGetAt(int index)
        {
            return index == 0 ? commonLibrary :
                products.CoreGetAt(index - 1).MaterialLibrary;
        }

        #endregion


        #region IBusinessObjectCollection Members

        MaterialLibrary IBusinessObjectCollection<MaterialLibrary>.AddNew(
            IEditClient client)
        {
            throw new NotSupportedException();
        }

        #endregion


        #region BusinessObjectCollection Overrides

        protected override BusinessObject BusinessObjectCollection_CoreGetAt(int index)
        {
            return CoreGetAt(index);
        }

        #endregion


        #region CoreCollection Overrides

        /// <summary>
        /// There is no item storage of its own to clear or dispose.
        /// </summary>
        protected override void CoreClearItemStorage()
        {
            // no-op
        }

        protected override void CoreDisposeItemStorage()
        {
            // no-op
        }

        internal override void ItemDeleted(BusinessObject item)
        {
            throw new NotSupportedException();
        }

        internal override void ItemUndeleted(BusinessObject item)
        {
            throw new NotSupportedException();
        }

        internal override void ItemDisposed(BusinessObject item)
        {
            // no-op
        }

        #endregion


        #region ICoreEnumerable Members

        Workspace.SynchronizationScope ICoreEnumerable.OpenSynchronizationScope()
        {
            return this.OpenSynchronizationScope();
        }

        void ICoreEnumerable.EnsureIsAccessible()
        {
            EnsureIsAccessible();
        }

        /// <summary>
        /// Enumerator stamps come from the product collection, so enumerators are validated against
        /// changes to the products.
        /// </summary>
        void ICoreEnumerable.InitializeEnumerator(ref int dataStamp, ref object data)
        {
            ((ICoreEnumerable)products).InitializeEnumerator(ref dataStamp, ref data);
        }

        bool ICoreEnumerable.ValidateEnumerator(int dataStamp, object data)
        {
            return ((ICoreEnumerable)products).ValidateEnumerator(dataStamp, data);
        }

        int ICoreEnumerable.CoreCount
        {
            get { return CoreCount; }
        }

        MaterialLibrary ICoreEnumerable<MaterialLibrary>.CoreGetAt(int position)
        {
            return CoreGetAt(position);
        }

        #endregion
    }
}
