/*
 * Keeps a vendor's state in dataBuffer: UpdateContent fills it from a VendorData object,
 * PushContent writes it back, and in both the Master and CustomFields data flags decide which
 * sections move. Each public property reads and writes the buffer through one shared nested
 * descriptor, and the nested Descriptor class maps BOPropertyId values to those descriptors, with
 * custom field ids tried last. UpdateModificationFlags compares the buffer with
 * editContext.OriginalDataBuffer to set the Master and CustomFields flags separately. New vendors
 * get defaults in OnInitializeNew, a static rule array validates Name and Country, and a copy
 * exports this vendor's content and imports it into another vendor that shares its component
 * context.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
    using System.Collections.Generic;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using VALNOTEC.ProPricer.Model.Operations;

    /// <summary>
    /// The attributes link the type to the nested Descriptor class, which resolves property ids to
    /// descriptors, and name BOBaseModel.Library as its base model type.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.Library))]
    public sealed class Vendor : UniqueNamedEntity<MaterialLibrary, VendorLibrary, Vendor,
        VendorData, VendorDataBuffer, BOEditContext<VendorDataBuffer>>.BMObject,
        IMaterialLibraryComponent, ICustomFieldContainer, ICopyable<Vendor>, IAccessTagTarget, ICopyProcessor<Vendor, CopyOptions>
    {
        #region DataFlags

        /// <summary>
        /// The name hides the base DataFlags, so All includes CustomFields and AccessTags along
        /// with Master. A new data section must be added to All.
        /// </summary>
        internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            // Data
            internal const CoreDataFlags CustomFields = CoreDataFlags.CustomFields;
            /// <summary>
            /// Each section constant has to appear in All below; a section missing there is left
            /// out of whatever All stands for.
            /// </summary>
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;

            // Composed flags
            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags | CoreDataFlags.CustomFields;

            /// <summary>
            /// The private constructor blocks instances; the class holds constants only.
            /// </summary>
            private DataFlags()
            { }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Nothing is set here; new vendors get their values in OnInitializeNew and loaded vendors
        /// get them in UpdateContent.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode", Justification = "Instantiated via factory")]
        private Vendor()
        { }

        #endregion

        #region Public Properties

        /// <summary>
        /// Parent is already a MaterialLibrary, because MaterialLibrary is the first type argument
        /// of the base class; this property only exposes it under a library-specific name.
        /// </summary>
        public MaterialLibrary ParentMaterialLibrary
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return Parent; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Every new vendor starts with empty name and comments and an Unknown status. Its country
        /// is taken from the workspace company info, which means ParentWorkspace has to be
        /// available when this runs.
        /// </summary>
        protected override void OnInitializeNew()
        {
            // The base runs first, so anything it sets up is in place before the vendor fields
            // below are given their defaults.
            base.OnInitializeNew();

            dataBuffer.Name = string.Empty;
            dataBuffer.Comments = string.Empty;

            // Status is set explicitly rather than left at the enum's default value.
            dataBuffer.Status = VendorStatus.Unknown;

            dataBuffer.Location.Country = ParentWorkspace.CompanyInfo.Country;
        }

        #endregion

        #region Content Updater Methods

        /// <summary>
        /// Runs the base update first, then copies the master fields and the custom fields from
        /// source into dataBuffer; this is the reverse of PushContent.
        /// </summary>
        protected override void UpdateContent(VendorData source)
        {
            base.UpdateContent(source);

            // Master fields are copied only when source carries Master data. Partial loads leave
            // the current master values untouched.
            if (source.GetDataFlags(CoreDataFlags.Master))
            {
                dataBuffer.Name = source.Name;
                // Location is assigned as a whole, so Address, Address2, City, State, Zip and
                // Country are all replaced from source together, not one by one.
                dataBuffer.Location = source.Location;
                dataBuffer.Comments = source.Comments;

                dataBuffer.Status = source.Status;

                // The stored id is resolved through the parent library's small-business codes. A
                // null id clears the reference.
                dataBuffer.SmallBusinessCode = (source.SmallBusinessCodeId != null)
                    ? ParentLibrary.SmallBusinessCodes.Resolve(source.SmallBusinessCodeId.Value)
                    : null;
            }

            // Custom fields are updated whatever the Master flag says; the custom field buffer
            // checks source.DataFlags itself.
            dataBuffer.CustomFields.UpdateContent(source.CustomFields, source.DataFlags);
        }

        /// <summary>
        /// Writes dataBuffer into target, mirroring UpdateContent; target's own DataFlags decide
        /// which sections are filled, so they have to be set on target before this call.
        /// </summary>
        protected override void PushContent(VendorData target)
        {
            // The base writes its part of target first; the vendor fields follow.
            base.PushContent(target);

            if (target.GetDataFlags(CoreDataFlags.Master))
            {
                target.Name = dataBuffer.Name;
                // Location goes out as a whole, like in UpdateContent, so every address part is
                // written in one assignment.
                target.Location = dataBuffer.Location;
                target.Comments = dataBuffer.Comments;

                target.Status = dataBuffer.Status;

                // SmallBusinessCodeId is only written when a code is set. A null code leaves
                // target's id as it already was and does not clear it.
                if (dataBuffer.SmallBusinessCode != null)
                    target.SmallBusinessCodeId = dataBuffer.SmallBusinessCode.Id;
            }

            // The custom fields are passed by ref, so PushContent can replace target.CustomFields.
            // They are governed by target.DataFlags, not by the Master check above.
            dataBuffer.CustomFields.PushContent(ref target.CustomFields, target.DataFlags);
        }

        #endregion

        #region Data Equality Methods

        /// <summary>
        /// SmallBusinessCode is compared by reference, so two different instances with equal data
        /// count as changed. Location uses its own == operator.
        /// </summary>
        private static bool MasterDataEquals(VendorDataBuffer x, VendorDataBuffer y)
        {
            // Compares the same five master fields that UpdateContent and PushContent copy. A new
            // master field must be added to all three places, or edits to it never set the Master
            // modification flag.
            return (x.Name == y.Name
                && x.Location == y.Location
                && x.Comments == y.Comments
                && x.Status == y.Status
                && object.ReferenceEquals(x.SmallBusinessCode, y.SmallBusinessCode));
        }

        /// <summary>
        /// Delegates to the custom field buffer's own DataEquals, so which custom values count as
        /// changed is decided there.
        /// </summary>
        private static bool CustomFieldDataEquals(VendorDataBuffer x, VendorDataBuffer y)
        {
            return (x.CustomFields.DataEquals(y.CustomFields));
        }

        #endregion

        #region IMaterialComponent Implementation

        #region Modification Tracking

        /// <summary>
        /// The Master and CustomFields flags are worked out separately, so an edit to a custom
        /// field alone does not mark master data as modified.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            // The base sets its own flags first; the two calls below then set the Master and
            // CustomFields flags from a fresh comparison.
            base.UpdateModificationFlags();

            // Because the flag is recomputed from scratch each time, renaming a vendor from A to B
            // and then back to A leaves the buffer equal to OriginalDataBuffer, and the Master
            // flag is set to false again rather than staying on.
            editContext.SetModificationFlags(CoreDataFlags.Master,
                !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));

            // A change only to a custom field leaves MasterDataEquals true, so only this flag
            // turns on.
            editContext.SetModificationFlags(CoreDataFlags.CustomFields,
                !CustomFieldDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        #endregion

        #region Rule Processing

        /// <summary>
        /// While a Product.CopyProcessor service is registered on the current EditClient, the base
        /// check for use is skipped, so copying is not blocked by it.
        /// </summary>
        internal override void EnsureIsNotUsed()
        {
            // Check to see if we are in the process of copying.  If so, bypass any deleted checks.
            if (EditClient.Current.GetService<Product.CopyProcessor>() == null)
            {
                base.EnsureIsNotUsed();
            }
        }

        #endregion

        #region Access and Security

        // Extended the default behavior to consider the parent library access state.
        protected override bool AllowUserAccess()
        {
            // A vendor can be reached only when both its own access check and its parent library's
            // check pass.
            return (base.AllowUserAccess() && Parent.IsUserAccessibleInternal());
        }

        #endregion
        #endregion

        #region Validation

        /// <summary>
        /// Name is required and unique, and Country is required. New vendors take their country
        /// from the company info, so the Country rule normally passes from the start.
        /// </summary>
        private static readonly BOValidationRule[] rules =
		{
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BOUniqueNameRule(NameProperty.GetDescriptor()),
            new BORequiredPropertyRule(CountryProperty.GetDescriptor())
        };

        /// <summary>
        /// The same static array is returned on every call, so all vendors share one rule set and
        /// callers must not change its entries.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #endregion

        #region Descriptor

        /// <summary>
        /// Address parts are mapped through Location, and any id that is not recognised is tried as
        /// a custom field before falling back to the base.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            /// <summary>
            /// Each fixed id is compared with == in turn, and the first match returns that
            /// property's shared descriptor. For example, PropertyIds.Zip fails the Name, Address,
            /// Address2, City and State checks and returns ZipProperty's single instance.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return NameProperty.GetDescriptor();

                if (propertyId == PropertyIds.Address)
                    return AddressProperty.GetDescriptor();

                if (propertyId == PropertyIds.Address2)
                    return Address2Property.GetDescriptor();

                if (propertyId == PropertyIds.City)
                    return CityProperty.GetDescriptor();

                if (propertyId == PropertyIds.State)
                    return StateProperty.GetDescriptor();

                if (propertyId == PropertyIds.Zip)
                    return ZipProperty.GetDescriptor();

                if (propertyId == PropertyIds.Country)
                    return CountryProperty.GetDescriptor();

                if (propertyId == PropertyIds.Comments)
                    return CommentsProperty.GetDescriptor();

                if (propertyId == PropertyIds.VendorStatus)
                    return StatusProperty.GetDescriptor();

                if (propertyId == PropertyIds.SmallBusinessCode)
                    return SmallBusinessCodeProperty.GetDescriptor();

                // Custom field ids are resolved dynamically, which is why they are checked after
                // every fixed property id.
                IBOPropertyDescriptor descriptor;
                if (CustomFieldProperty.TryGetDescriptor(propertyId, out descriptor))
                    return descriptor;

                // Ids that match neither a fixed property nor a custom field are passed to the
                // base descriptor, which decides what an unknown id gives.
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region Public Properties

        #region Name

        /// <summary>
        /// Reads and writes go through NameProperty rather than touching the buffer, so whatever
        /// the descriptor base does in GetValue and SetValue applies here too; every public
        /// property below follows the same pattern.
        /// </summary>
        public string Name
        {
            get { return NameProperty.GetDescriptor().GetValue(this); }
            set { NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Each nested descriptor class keeps one shared instance, returned by GetDescriptor, and
        /// reads or writes one field of a vendor's dataBuffer. The classes below differ only in
        /// that field, their base type and the id passed to the base constructor.
        /// </summary>
        public sealed class NameProperty : BONamePropertyDescriptor<Vendor>
        {
            /// <summary>
            /// Created once, when the class is first used; the private constructor below keeps it
            /// the only instance.
            /// </summary>
            private static readonly NameProperty sharedDescriptor = new NameProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            public static NameProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            /// <summary>
            /// An explicit static constructor, even an empty one, stops the type from being marked
            /// beforefieldinit, so sharedDescriptor is initialised when the class is first accessed
            /// and not at a point the runtime chooses.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static NameProperty()
            { }

            private NameProperty()
            { }

            /// <summary>
            /// The buffer's string is turned into a BOPropertyValue&lt;string&gt; by the conversion
            /// implied by the return type.
            /// </summary>
            protected override BOPropertyValue<string> CoreGetValue(Vendor component)
            {
                return component.dataBuffer.Name;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<string> value)
            {
                // Only value.Value is stored in the buffer; nothing else in the BOPropertyValue is
                // kept.
                component.dataBuffer.Name = value.Value;
            }
        }

        #endregion

        #region Address

        public string Address
        {
            get { return AddressProperty.GetDescriptor().GetValue(this); }
            set { AddressProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class AddressProperty : BOAddressPropertyDescriptor<Vendor>
        {
            private static readonly AddressProperty sharedDescriptor = new AddressProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            public static AddressProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static AddressProperty()
            { }

            /// <summary>
            /// This passes null for the property id, while Address2 passes its own id. The base
            /// descriptor type supplies the default in that case.
            /// </summary>
            private AddressProperty()
                : base(null)
            { }

            protected override BOPropertyValue<string> CoreGetValue(Vendor component)
            {
                // Address lives inside Location, so it is also replaced whenever UpdateContent
                // assigns the whole Location from source.
                return component.dataBuffer.Location.Address;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Location.Address = value.Value;
            }
        }

        #endregion

        #region Address2

        public string Address2
        {
            get { return Address2Property.GetDescriptor().GetValue(this); }
            set { Address2Property.GetDescriptor().SetValue(this, value); }
        }

        public sealed class Address2Property : BOAddressPropertyDescriptor<Vendor>
        {
            private static readonly Address2Property sharedDescriptor = new Address2Property();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            public static Address2Property GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static Address2Property()
            { }

            /// <summary>
            /// Unlike Address, City, State, Zip and Country, this passes PropertyIds.Address2, the
            /// same id that Descriptor matches to return this class.
            /// </summary>
            private Address2Property()
                : base(PropertyIds.Address2)
            { }

            protected override BOPropertyValue<string> CoreGetValue(Vendor component)
            {
                return component.dataBuffer.Location.Address2;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Location.Address2 = value.Value;
            }
        }

        #endregion

        #region City

        public string City
        {
            get { return CityProperty.GetDescriptor().GetValue(this); }
            set { CityProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class CityProperty : BOCityPropertyDescriptor<Vendor>
        {
            private static readonly CityProperty sharedDescriptor = new CityProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            public static CityProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static CityProperty()
            { }

            /// <summary>
            /// Null is passed here, as in AddressProperty, so the id this descriptor reports is
            /// left to BOCityPropertyDescriptor.
            /// </summary>
            private CityProperty()
                : base(null)
            { }

            protected override BOPropertyValue<string> CoreGetValue(Vendor component)
            {
                return component.dataBuffer.Location.City;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Location.City = value.Value;
            }
        }

        #endregion

        #region State

        public string State
        {
            get { return StateProperty.GetDescriptor().GetValue(this); }
            set { StateProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class StateProperty : BOStatePropertyDescriptor<Vendor>
        {
            private static readonly StateProperty sharedDescriptor = new StateProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            public static StateProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static StateProperty()
            { }

            /// <summary>
            /// Null is passed as for City; the id is left to BOStatePropertyDescriptor.
            /// </summary>
            private StateProperty()
                : base(null)
            { }

            protected override BOPropertyValue<string> CoreGetValue(Vendor component)
            {
                return component.dataBuffer.Location.State;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Location.State = value.Value;
            }
        }

        #endregion

        #region Zip

        public string Zip
        {
            get { return ZipProperty.GetDescriptor().GetValue(this); }
            set { ZipProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class ZipProperty : BOZipPropertyDescriptor<Vendor>
        {
            private static readonly ZipProperty sharedDescriptor = new ZipProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            public static ZipProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static ZipProperty()
            { }

            /// <summary>
            /// Null is passed again; the id is left to BOZipPropertyDescriptor.
            /// </summary>
            private ZipProperty()
                : base(null)
            { }

            protected override BOPropertyValue<string> CoreGetValue(Vendor component)
            {
                return component.dataBuffer.Location.Zip;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Location.Zip = value.Value;
            }
        }

        #endregion

        #region Country

        /// <summary>
        /// Country is the only address part with a validation rule; CountryProperty's descriptor is
        /// the one the rules array uses.
        /// </summary>
        public CountryCode Country
        {
            get { return CountryProperty.GetDescriptor().GetValue(this); }
            set { CountryProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class CountryProperty : BOCountryPropertyDescriptor<Vendor>
        {
            private static readonly CountryProperty sharedDescriptor = new CountryProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            public static CountryProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static CountryProperty()
            { }

            /// <summary>
            /// Null is passed as for the other address parts; the id is left to
            /// BOCountryPropertyDescriptor.
            /// </summary>
            private CountryProperty()
                : base(null)
            { }

            protected override BOPropertyValue<CountryCode> CoreGetValue(Vendor component)
            {
                return component.dataBuffer.Location.Country;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<CountryCode> value)
            {
                component.dataBuffer.Location.Country = value.Value;
            }
        }

        #endregion

        #region Comments

        /// <summary>
        /// Comments has no validation rule, and new vendors start it as an empty string rather than
        /// null.
        /// </summary>
        public string Comments
        {
            get { return CommentsProperty.GetDescriptor().GetValue(this); }
            set { CommentsProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class CommentsProperty : BOCommentsPropertyDescriptor<Vendor>
        {
            private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            [System.Diagnostics.DebuggerStepThrough]
            public static CommentsProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static CommentsProperty()
            { }

            /// <summary>
            /// Like NameProperty, this calls a parameterless base constructor, while StatusProperty
            /// and SmallBusinessCodeProperty pass their PropertyIds value.
            /// </summary>
            private CommentsProperty()
            { }

            protected override BOPropertyValue<string> CoreGetValue(Vendor component)
            {
                return component.dataBuffer.Comments;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Comments = value.Value;
            }
        }

        #endregion

        #region Status

        /// <summary>
        /// New vendors start at VendorStatus.Unknown, and the value moves between the buffer and
        /// VendorData only when the Master flag is set.
        /// </summary>
        public VendorStatus Status
        {
            get { return StatusProperty.GetDescriptor().GetValue(this); }
            set { StatusProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class StatusProperty : BOEnumPropertyDescriptor<Vendor, VendorStatus>
        {
            private static readonly StatusProperty sharedDescriptor = new StatusProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            [System.Diagnostics.DebuggerStepThrough]
            public static StatusProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static StatusProperty()
            { }

            private StatusProperty()
                : base(PropertyIds.VendorStatus)
            { }

            protected override BOPropertyValue<VendorStatus> CoreGetValue(Vendor component)
            {
                return component.dataBuffer.Status;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<VendorStatus> value)
            {
                component.dataBuffer.Status = value.Value;
            }
        }

        #endregion

        #region Small Business Code

        /// <summary>
        /// The setter stores the object as given; MasterDataEquals compares it by reference and
        /// PushContent writes only its Id.
        /// </summary>
        public SmallBusinessCode SmallBusinessCode
        {
            get { return SmallBusinessCodeProperty.GetDescriptor().GetValue(this); }
            set { SmallBusinessCodeProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class SmallBusinessCodeProperty : BOReferencePropertyDescriptor<Vendor, SmallBusinessCode>
        {
            private static readonly SmallBusinessCodeProperty sharedDescriptor = new SmallBusinessCodeProperty();

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Reviewed.")]
            [System.Diagnostics.DebuggerStepThrough]
            public static SmallBusinessCodeProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Explicit static constructor required due to circular dependency in static initialization")]
            static SmallBusinessCodeProperty()
            { }

            private SmallBusinessCodeProperty()
                : base(PropertyIds.SmallBusinessCode)
            { }

            protected override BOPropertyValue<SmallBusinessCode> CoreGetValue(Vendor component)
            {
                // When UpdateContent ran on a source with no small-business code id, this returns
                // null.
                return component.dataBuffer.SmallBusinessCode;
            }

            protected override void CoreSetValue(Vendor component, BOPropertyValue<SmallBusinessCode> value)
            {
                component.dataBuffer.SmallBusinessCode = value.Value;
            }
        }

        #endregion

        #endregion

        #region Custom Fields

        #region ICustomFieldCollectionContainer Implementation

        /// <summary>
        /// Every read builds a fresh collection view, inside a synchronisation scope, after
        /// checking access and making sure custom field data is loaded.
        /// </summary>
        public CustomFieldCollection CustomFields
        {
            get
            {
                // The using block disposes the scope even when the access or data check below
                // throws.
                using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    // This runs after the access check, so the CustomFields section is only asked
                    // for on a vendor that passed it.
                    EnsureDataIsAvailable(DataFlags.CustomFields);

                    // A new collection is returned on each read, so two reads do not give the same
                    // object and callers should not compare them by reference.
                    return new CustomFieldCollection(this, CustomFieldProperty.GetSelector());
                }
            }
        }

        #endregion

        #region CustomFieldPropertyDescriptor

        /// <summary>
        /// Provides a hook into the VendorFieldDefinition infrastructure.
        /// </summary>
        public sealed class CustomFieldProperty
            : VendorFieldPropertyDescriptor<CustomFieldProperty, Vendor>
        {
            private CustomFieldProperty(BOPropertyId id)
                : base(id)
            { }

            /// <summary>
            /// Supplies the same CustomFields buffer that UpdateContent, PushContent and
            /// CustomFieldDataEquals work on.
            /// </summary>
            internal override CustomFieldCollectionBuffer CoreGetValueBuffer(Vendor component)
            {
                return component.dataBuffer.CustomFields;
            }
        }

        #endregion
        #endregion

        #region ICopyable Implementation

        /// <summary>
        /// Both public overloads go through DoCopyTo; this one passes CopyOptions.Default.
        /// </summary>
        public void CopyTo(Vendor target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(Vendor target, CopyOptions options)
        {
            // Passes the caller's options unchanged, so options.Content decides whether anything
            // is copied at all.
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// The copy does nothing when options.Content is false. Target has to share this vendor's
        /// component context, because references such as SmallBusinessCode are carried over as they
        /// are.
        /// </summary>
        void ICopyProcessor<Vendor, CopyOptions>.CopyTo(Vendor target, CopyOptions options)
        {
            if (!options.Content)
            {
                // There's nothing to do!
                return;
            }

            this.EnsureSameComponentContext(target);

            // Content is exported from this vendor and handed to target in a single ImportContent
            // call, with CoreDataFlags.None as the flags argument.
            target.ImportContent(ExportContent(), CoreDataFlags.None);
        }

        #endregion

        #region IAccessTagTarget Implementation

        /// <summary>
        /// Access tags are read and written through the base Core methods.
        /// </summary>
        public AccessTagSet AccessTags => CoreGetAccessTags();

        /// <summary>
        /// The given set buffer is passed straight to CoreSetAccessTags; the AccessTags property
        /// reads the result back through CoreGetAccessTags.
        /// </summary>
        public void SetAccessTags(VALNOTEC.Core.Collections.SetBuffer<AccessTag> accessTags)
        {
            CoreSetAccessTags(accessTags);
        }
        #endregion
    }
}
