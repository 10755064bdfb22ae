/*
 * Models the material library of a product or, when no product is given, the common material
 * library of a Library. Its only editable value is the escalation rate table. The library takes
 * its id from its owner, either the product or the library. Its data is pulled from the product
 * manager when available, otherwise from the data manager, and it exchanges the table with the
 * data object as an id within the Master data slice. Changing the table goes through a shared
 * property descriptor that rejects any change while escalation rates are in use. Materials and
 * vendors are resolved through the manager on each access.
 */
using System;
using System.Linq;
using System.Diagnostics;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using Contract = VALNOTEC.ProPricer.Data.Core.DataEnumDisplay;



using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

using Workspace = VALNOTEC.ProPricer.Model.Workspace;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a <see cref="MaterialLibrary"/>, either the material library of a product or the
    /// common material library of a library.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    public sealed class MaterialLibrary
        : BusinessEntity<MaterialLibraryData, MaterialLibraryDataBuffer, BOEditContext<MaterialLibraryDataBuffer>>,
          INotifyChanged, INameProvider, IDescriptionProvider, IAccessTagNode
    {
        /// <summary>
        /// A null parentProduct marks the common library, and IsCommon, Name and the access checks
        /// all branch on it.
        /// </summary>
        private MaterialLibraryCollection parentCollection;
        private Product parentProduct;
        internal MaterialCollection materials;
        internal VendorLibrary vendors;
        internal MaterialLibraryManager EntityManager
            { get { return parentCollection.Manager; } }
        protected override PermissionSet GetPermissionsCore()
        {
            return PermissionSet.Component;
        }
        /// <summary>
        /// The common library passes this check. A product's library is accessible only when its
        /// product is.
        /// </summary>
        protected override bool AllowUserAccess()
        {
            return parentProduct == null
                || parentProduct.IsUserAccessibleInternal();
        }
        /// <summary>
        /// Only the common library runs the base demand. A product library relies on
        /// DemandParentUserAccessCore, which demands access on the product instead.
        /// </summary>
        protected override void DemandUserAccessCore()
        {
            if (parentProduct == null) base.DemandUserAccessCore();
        }

        #region Assembly Library Methods

        protected override void DemandParentUserAccessCore()
        {
            parentProduct?.DemandUserAccessInternal();
        }

        #endregion


        internal MaterialLibrary(
            MaterialLibraryCollection parentCollection)
            : this(parentCollection, null)
        {
            // no-op
        }
        /// <summary>
        /// The parent collection comes from the material library collection of the product's
        /// library.
        /// </summary>
        internal MaterialLibrary(Product parentProduct)
            : this(parentProduct.ParentLibrary.MaterialLibraries, parentProduct)
        {
            // no-op
        }
        /// <summary>
        /// The id is copied from the product, or from the library for the common library, so the
        /// material library shares its owner's id. Data is pulled only when the parent object is
        /// persistent; otherwise a fresh Master-flagged data object is used. Attached is set last,
        /// after Initialize has run with that data.
        /// </summary>
        private MaterialLibrary(
                MaterialLibraryCollection parentCollection,
                Product parentProduct)
        {
            this.parentCollection = parentCollection;
            this.parentProduct = parentProduct;
            this.id = (parentProduct != null) ?
                parentProduct.Id : parentCollection.Parent.Id;

            OnPreInitialize();

            MaterialLibraryData data = GetParentObject().IsPersistent() ?
                PullContent(CoreDataFlags.Master) : new MaterialLibraryData()
                { DataFlags = CoreDataFlags.Master };
            Initialize(data);

            SetStateFlags(StateFlags.Attached, true);
        }




        #region BOComponent and Related Properties and Methods and OperationHandlers


        #region Class Methods

        public static BODescriptor GetDescriptor()
        {
            return BODescriptor.GetDescriptor<MaterialLibrary>();
        }
        protected override BODescriptor GetComponentDescriptor()
        {
            return MaterialLibrary.GetDescriptor();
        }

        #endregion


        #region MaterialLibrary Prop Impl

        public MaterialLibraryCollection ParentCollection
        {
            get { return parentCollection; }
        }
        public Product ParentProduct
        {
            get { return parentProduct; }
        }
        internal Library ParentEntity
        {
            get { return parentCollection.Parent; }
        }
        #endregion

        #region Parent Prop Impl

        protected override CoreObject GetParentObject()
        {
            return (CoreObject)parentProduct ?? parentCollection.Parent;
        }
        protected sealed override CoreCollection GetParentCollection()
        {
            return parentCollection;
        }

        #endregion

        #region General Prop Impl

        internal sealed override Modification GetUpdateCommand(MaterialLibraryData data)
        {
            return Modification.UpdateEntity<MaterialLibrary, MaterialLibraryData>(Id, data);
        }
        /// <summary>
        /// For a product library, the product manager's data is tried first. When it returns null,
        /// the data manager is queried with the requested flags.
        /// </summary>
        protected sealed override MaterialLibraryData PullContent(CoreDataFlags flags)
        {
            if (parentProduct != null)
            {
                MaterialLibraryData data = parentProduct.EntityManager.GetLibraryData(id);
                if (data != null) return data;
            }

            return DataManager.GetEntityData<MaterialLibrary, MaterialLibraryData>(Id, flags);
        }
        protected override bool IsLockable()
        {
            return true;
        }

        protected override LockKey GetLockKey()
        {
            // The lock key casts Id to Guid, which relies on the id being Guid-based.
            return LockKey.Create<MaterialLibrary>((Guid)Id);
        }

        #endregion


        #endregion




        #region BusinessObject Overrides

        protected override void OnInitializeNew()
        {
            // no-op
        }

        #endregion


        #region BusinessEntity Overrides

        /// <summary>
        /// Only the Master slice carries the table. A null id clears the table; otherwise the id is
        /// resolved against the parent library's escalation rate tables.
        /// </summary>
        protected override void UpdateContent(MaterialLibraryData source)
        {
            if (source.dataFlags[CoreDataFlags.Master])
            {
                dataBuffer.EscalationRateTable = (source.EscalationTableId != null) ?
                    ParentLibrary.EscalationRateTables.Resolve(source.EscalationTableId.Value) : null;
            }
        }

        /// <summary>
        /// The id is written only for a Master target that has a table. When the table is null, the
        /// target's EscalationTableId is not assigned here.
        /// </summary>
        protected override void PushContent(MaterialLibraryData target)
        {
            if (target.dataFlags[CoreDataFlags.Master] && dataBuffer.EscalationRateTable != null)
            {
                target.EscalationTableId = dataBuffer.EscalationRateTable.Id;
            }
        }

        internal override void UnloadContent()
        {
            parentCollection.Manager.UnloadChildContent(this);
            base.UnloadContent();
        }

        protected override void DisposeChildContent()
        {
            parentCollection.Manager.DisposeChildContent(this);
            base.DisposeChildContent();
        }

        #endregion


        #region Data Edit Context and Related Methods

        /// <summary>
        /// Compares by reference, so the Master slice counts as modified only when the buffer holds
        /// a different table object than the original.
        /// </summary>
        private static bool DataEquals(
            MaterialLibraryDataBuffer x,
            MaterialLibraryDataBuffer y)
        {
            return object.ReferenceEquals(x.EscalationRateTable,
                y.EscalationRateTable);
        }
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master,
                !DataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        #endregion


        #region INotifyChanged Members

        public event EventHandler Changed;
        /// <summary>
        /// The base handling runs before the Changed event is raised.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            if (Changed != null)
                Changed.SafeInvoke(this);
        }
        #endregion


        #region BOComponent Overrides

        protected override BOValidationRule[] GetValidationRules()
        {
            return new BOValidationRule[0];
        }

        #endregion



        #region Descriptor Type

        /// <summary>
        /// Routes the EscalationRateTable property id to its shared descriptor and defers every
        /// other id to the base descriptor.
        /// </summary>
        internal sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                return (propertyId == (BOPropertyId)PropertyIds.EscalationRateTable) ?
                    Properties.EscalationRateTableProperty.GetDescriptor() : base.GetPropertyDescriptor(propertyId);
            }
        }
        #endregion


        #region Properties Class

        public new abstract class Properties : BusinessObject.Properties
        {
            internal Properties() { }

            public sealed class EscalationRateTableProperty : BOReferencePropertyDescriptor<MaterialLibrary, EscalationRateTable>
            {
                /// <summary>
                /// One descriptor instance is shared by every MaterialLibrary. It reads and writes
                /// the table directly in the component's data buffer.
                /// </summary>
                private static readonly EscalationRateTableProperty sharedDescriptor = new EscalationRateTableProperty();

                public static new EscalationRateTableProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }
                private EscalationRateTableProperty()
                    : base(PropertyIds.EscalationRateTable)
                {
                    // no-op
                }

                protected override BOPropertyValue<EscalationRateTable> CoreGetValue(MaterialLibrary component)
                {
                    return component.dataBuffer.EscalationRateTable;
                }
                protected override void CoreSetValue(MaterialLibrary component, BOPropertyValue<EscalationRateTable> value)
                {
                    component.dataBuffer.EscalationRateTable = value.Value;
                }
                /// <summary>
                /// While the library uses escalation rates, every new value is rejected. A null
                /// value reports CannotClearEscalationRateTable; any other value reports
                /// EscalationRateTableInUse.
                /// </summary>
                protected override void EnsureValidValue(MaterialLibrary component, BOPropertyValue<EscalationRateTable> value)
                {
                    base.EnsureValidValue(component, value);
                    if (component.IsUsingEscalationRatesInternal())
                    {
                        if (value.Value == null)
                            throw new BOPropertyException(component, this, BOPropertyExceptionMessage.CannotClearEscalationRateTable);
                        else throw new BOPropertyException(component, this, BOPropertyExceptionMessage.EscalationRateTableInUse);
                    }
                }
            }
        }

        #endregion


        public bool IsCommon
        {
            get { return (parentProduct == null); }
        }
        /// <summary>
        /// The common library gets a localized name. A product library uses its product's name.
        /// </summary>
        public string Name
        {
            [DebuggerStepThrough]
            get
            {
                return (parentProduct == null) ?  Contract.CommonMaterialLibrary_Name.Value : parentProduct.Name;
            }
        }
        public string Description
        {
            [DebuggerStepThrough]
            get
            {
                return (parentProduct == null) ? Contract.CommonMaterialLibrary_Description.Value : parentProduct.Description;
            }
        }
        /// <summary>
        /// Same rule as Name, but the common library uses fixed invariant text instead of the
        /// localized value.
        /// </summary>
        public string InvariantName
        {
            [DebuggerStepThrough]
            get
            {
                return (parentProduct == null) ? "Common" : parentProduct.Name;
            }
        }
        public string InvariantDescription
        {
            [DebuggerStepThrough]
            get
            {
                return (parentProduct == null) ? "Common material library" : parentProduct.Description;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="EscalationRateTable"/> used by the library.
        /// </summary>
        public EscalationRateTable EscalationRateTable
        {
            get { return Properties.EscalationRateTableProperty.GetDescriptor().GetValue(this); }
            set { Properties.EscalationRateTableProperty.GetDescriptor().SetValue(this, value); }
        }
        /// <summary>
        /// Returns a Boolean value indicating whether any material or cost source in the library uses an escalation rate.
        /// </summary>
        /// <returns>true if the library is using escalation rates; otherwise, false.</returns>
        public bool IsUsingEscalationRates()
        {
            // The public entry point adds a synchronization scope and an access check around the
            // internal test.
            using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
            {
                EnsureIsAccessible();
                return IsUsingEscalationRatesInternal();
            }
        }
        /// <summary>
        /// A library with no table returns false at once. When materials and their cost sources are
        /// loaded, the answer comes from memory: true if any material, or any cost source of any
        /// material, has an escalation rate. Otherwise a persistent library asks the server, and a
        /// non-persistent library with unloaded content returns false.
        /// </summary>
        internal bool IsUsingEscalationRatesInternal()
        {
            if (dataBuffer.EscalationRateTable == null) return false;

            if (materials != null
                    && materials.IsLoaded() && materials.CostSourcesLoaded)
                return Enumerable.Any(materials.ItemsCore(),
                    item => (item.EscalationRate != null)
                        || Enumerable.Any(item.CostSources.ItemsCore(),
                            costSource => (costSource.EscalationRate != null)));

            return IsPersistent() && (bool)DataManager.ExecuteServerCommand(
                new ServerCommand.IsUsingEscalationRates(Id));
        }
        /// <summary>
        /// Resolved through the manager on each access rather than read from the materials field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MaterialCollection Materials { get { return EntityManager.Material.ResolveCollection(this); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public VendorLibrary Vendors
        {
            [DebuggerStepThrough]
            get { return EntityManager.Vendor.ResolveCollection(this); }
        }
    }
}
