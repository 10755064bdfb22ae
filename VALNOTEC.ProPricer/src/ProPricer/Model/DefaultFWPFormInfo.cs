/*
 * Holds the default values for the FWP form fields, kept in a data buffer and exposed through
 * singleton property descriptors. UpdateContent fills the buffer from a FWPFormInfoSettings
 * source, and PushContent writes it back. Five proposal fields are wrapped in FWPFormProposalField
 * values, each paired with a fixed field type, while four plain strings are copied unchanged. The
 * public properties and the Descriptor's id lookup both go through the nested descriptors, which
 * read and write the buffer directly. ApplyDefaults resets the fields when the Info flag is set. A
 * second singleton covers DOE form 4620 and adds no members of its own.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Contains proposal defaults that are derived from underlying cost group data.
    /// </summary>
    [BMSingleton]
    [BODescriptorType(typeof(DefaultFWPFormInfo.Descriptor))]
    public sealed class DefaultFWPFormInfo : FWPFormInfo<ReportDefaults, DefaultFWPFormInfo, DefaultFWPFormInfoDataBuffer>
    {
        /// <summary>
        /// Internal, so instances can only be created from inside this assembly.
        /// </summary>
        internal DefaultFWPFormInfo() { }

        /// <summary>
        /// Loads the buffer from stored settings. Each proposal field is rebuilt from its stored
        /// value, the workspace's proposal defaults and a field type, while the string fields are
        /// copied as they are. Every buffer field is assigned here, so no value from an earlier
        /// load survives a reload.
        /// </summary>
        private protected override void UpdateContent(FWPFormInfoSettings source)
        {
            // Read once and shared by all five Create calls below.
            var proposalDefaults = this.GetWorkspace().ProposalDefaults;
            // The enum is cast to int to match Create's parameter. The field types are Number,
            // Version, Description, CustomerRFQ and BusinessUnit, and each must stay the same as
            // the matching line in ApplyDefaults.
            dataBuffer.WorkProposalNumber = Data.FWPFormProposalField.Create(source.WorkProposalNumber, proposalDefaults, (int)FWPFormProposalFieldType.Number);
            dataBuffer.RevisionNumber = Data.FWPFormProposalField.Create(source.RevisionNumber, proposalDefaults, (int)FWPFormProposalFieldType.Version);
            dataBuffer.WorkProposalTitle = Data.FWPFormProposalField.Create(source.WorkProposalTitle, proposalDefaults, (int)FWPFormProposalFieldType.Description);
            dataBuffer.STARSAccountingFlexField = Data.FWPFormProposalField.Create(source.STARSAccountingFlexField, proposalDefaults, (int)FWPFormProposalFieldType.CustomerRFQ);
            dataBuffer.HeadquartersOrganization = Data.FWPFormProposalField.Create(source.HeadquartersOrganization, proposalDefaults, (int)FWPFormProposalFieldType.BusinessUnit);
            dataBuffer.DOEFieldOrganizationWorkProposalReviewerName = source.DOEFieldOrganizationWorkProposalReviewerName;
            dataBuffer.DOEFieldOrganizationWorkProposalReviewerPhoneNumber = source.DOEFieldOrganizationWorkProposalReviewerPhoneNumber;
            dataBuffer.DOEFieldOrganization = source.DOEFieldOrganization;
            // Only null falls back to the company name. For example, a stored null becomes the
            // workspace company's name, but a stored empty string stays empty.
            dataBuffer.ContractorName = source.ContractorName ?? ComponentContext.Workspace.CompanyInfo.Name;
        }

        /// <summary>
        /// The mirror of UpdateContent: each field read there is written back here so that settings
        /// survive a load and save. Proposal fields are turned back into their stored form with
        /// GetStorageData, and strings are written unchanged. ContractorName gets no fallback here,
        /// so whatever the buffer holds is saved.
        /// </summary>
        private protected override void PushContent(FWPFormInfoSettings target)
        {
            // Calls a method on each proposal field, so all five must already have been assigned
            // by UpdateContent or ApplyDefaults.
            target.WorkProposalNumber = dataBuffer.WorkProposalNumber.GetStorageData();
            target.RevisionNumber = dataBuffer.RevisionNumber.GetStorageData();
            target.WorkProposalTitle = dataBuffer.WorkProposalTitle.GetStorageData();
            target.STARSAccountingFlexField = dataBuffer.STARSAccountingFlexField.GetStorageData();
            target.HeadquartersOrganization = dataBuffer.HeadquartersOrganization.GetStorageData();
            target.DOEFieldOrganizationWorkProposalReviewerName = dataBuffer.DOEFieldOrganizationWorkProposalReviewerName;
            target.DOEFieldOrganizationWorkProposalReviewerPhoneNumber = dataBuffer.DOEFieldOrganizationWorkProposalReviewerPhoneNumber;
            target.DOEFieldOrganization = dataBuffer.DOEFieldOrganization;
            target.ContractorName = dataBuffer.ContractorName;
        }

        /// <summary>
        /// Compares two buffers field by field and stops at the first difference. String fields
        /// compare by value, and two nulls count as equal. A buffer field left out of this chain
        /// would let two buffers that differ only in that field compare equal.
        /// </summary>
        protected override bool DataEqualsCore(DefaultFWPFormInfoDataBuffer x, DefaultFWPFormInfoDataBuffer y) =>
            x.WorkProposalNumber == y.WorkProposalNumber &&
            x.RevisionNumber == y.RevisionNumber &&
            x.WorkProposalTitle == y.WorkProposalTitle &&
            x.STARSAccountingFlexField == y.STARSAccountingFlexField &&
            x.HeadquartersOrganization == y.HeadquartersOrganization &&
            x.DOEFieldOrganizationWorkProposalReviewerName == y.DOEFieldOrganizationWorkProposalReviewerName &&
            x.DOEFieldOrganizationWorkProposalReviewerPhoneNumber == y.DOEFieldOrganizationWorkProposalReviewerPhoneNumber &&
            x.DOEFieldOrganization == y.DOEFieldOrganization &&
            x.ContractorName == y.ContractorName;

        /// <summary>
        /// Each property goes through its shared descriptor rather than the buffer. Direct access
        /// and access by property id through the Descriptor therefore take one path down to
        /// CoreGetValue and CoreSetValue.
        /// </summary>
        public FWPFormProposalField WorkProposalNumber { get => Properties.WorkProposalNumberProperty.GetDescriptor().GetValue(this); set => Properties.WorkProposalNumberProperty.GetDescriptor().SetValue(this, value); }
        public FWPFormProposalField RevisionNumber { get => Properties.RevisionNumberProperty.GetDescriptor().GetValue(this); set => Properties.RevisionNumberProperty.GetDescriptor().SetValue(this, value); }
        public FWPFormProposalField WorkProposalTitle { get => Properties.WorkProposalTitleProperty.GetDescriptor().GetValue(this); set => Properties.WorkProposalTitleProperty.GetDescriptor().SetValue(this, value); }
        public FWPFormProposalField STARSAccountingFlexField { get => Properties.STARSAccountingFlexFieldProperty.GetDescriptor().GetValue(this); set => Properties.STARSAccountingFlexFieldProperty.GetDescriptor().SetValue(this, value); }
        public FWPFormProposalField HeadquartersOrganization { get => Properties.HeadquartersOrganizationProperty.GetDescriptor().GetValue(this); set => Properties.HeadquartersOrganizationProperty.GetDescriptor().SetValue(this, value); }
        /// <summary>
        /// The four string properties use plain-text descriptors, not ProposalFieldProperty, so
        /// they do not carry the required flag set there.
        /// </summary>
        public string DOEFieldOrganizationWorkProposalReviewerName { get => Properties.DOEFieldOrganizationWorkProposalReviewerNameProperty.GetDescriptor().GetValue(this); set => Properties.DOEFieldOrganizationWorkProposalReviewerNameProperty.GetDescriptor().SetValue(this, value); }
        public string DOEFieldOrganizationWorkProposalReviewerPhoneNumber { get => Properties.DOEFieldOrganizationWorkProposalReviewerPhoneNumberProperty.GetDescriptor().GetValue(this); set => Properties.DOEFieldOrganizationWorkProposalReviewerPhoneNumberProperty.GetDescriptor().SetValue(this, value); }
        public string DOEFieldOrganization { get => Properties.DOEFieldOrganizationProperty.GetDescriptor().GetValue(this); set => Properties.DOEFieldOrganizationProperty.GetDescriptor().SetValue(this, value); }
        public string ContractorName { get => Properties.ContractorNameProperty.GetDescriptor().GetValue(this); set => Properties.ContractorNameProperty.GetDescriptor().SetValue(this, value); }

        /// <summary>
        /// Runs the base defaults first, then resets this class's fields only when the Info bit is
        /// set in the flags.
        /// </summary>
        protected override void ApplyDefaults(FWPFormInfo.Defaults options)
        {
            // Called first so the assignments below come after, and win over, anything the base
            // sets.
            base.ApplyDefaults(options);
            // A bitwise test: options of Info combined with any other flag still yields a nonzero
            // result and resets the fields, while options without Info leave the buffer untouched.
            if ((options & FWPFormInfo.Defaults.Info) != 0)
            {
                // Proposal fields are created from their type alone, with no stored value or
                // proposal defaults. The types must match those in UpdateContent.
                dataBuffer.WorkProposalNumber = Data.FWPFormProposalField.Create((int)FWPFormProposalFieldType.Number);
                dataBuffer.RevisionNumber = Data.FWPFormProposalField.Create((int)FWPFormProposalFieldType.Version);
                dataBuffer.WorkProposalTitle = Data.FWPFormProposalField.Create((int)FWPFormProposalFieldType.Description);
                dataBuffer.STARSAccountingFlexField = Data.FWPFormProposalField.Create((int)FWPFormProposalFieldType.CustomerRFQ);
                dataBuffer.HeadquartersOrganization = Data.FWPFormProposalField.Create((int)FWPFormProposalFieldType.BusinessUnit);
                // The reviewer and organization strings are cleared to null rather than to empty
                // text.
                dataBuffer.DOEFieldOrganizationWorkProposalReviewerName = null;
                dataBuffer.DOEFieldOrganizationWorkProposalReviewerPhoneNumber = null;
                dataBuffer.DOEFieldOrganization = null;
                // Seeded with the company name, the same value UpdateContent uses when the stored
                // name is null.
                dataBuffer.ContractorName = ParentWorkspace.CompanyInfo.Name;
            }
        }

        /// <summary>
        /// Named by the BODescriptorType attribute on the class. It hides the base Descriptor and
        /// maps this class's property ids to their singleton descriptors.
        /// </summary>
        internal abstract new class Descriptor : FWPFormInfo.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // Checked one id at a time in order. An id matches at most one branch, because
                // each branch tests a different id.
                if(propertyId == PropertyIds.FWPFormWorkProposalNumber)
                    return Properties.WorkProposalNumberProperty.GetDescriptor();
                if(propertyId == PropertyIds.FWPFormRevisionNumber)
                    return Properties.RevisionNumberProperty.GetDescriptor();
                if(propertyId == PropertyIds.FWPFormWorkProposalTitle)
                    return Properties.WorkProposalTitleProperty.GetDescriptor();
                if(propertyId == PropertyIds.FWPFormSTARSAccountingFlexField)
                    return Properties.STARSAccountingFlexFieldProperty.GetDescriptor();
                if(propertyId == PropertyIds.FWPFormHeadquartersOrganization)
                    return Properties.HeadquartersOrganizationProperty.GetDescriptor();
                if(propertyId == PropertyIds.FWPFormDOEFieldOrganizationWorkProposalReviewerName)
                    return Properties.DOEFieldOrganizationWorkProposalReviewerNameProperty.GetDescriptor();
                if(propertyId == PropertyIds.FWPFormDOEFieldOrganizationWorkProposalReviewerPhoneNumber)
                    return Properties.DOEFieldOrganizationWorkProposalReviewerPhoneNumberProperty.GetDescriptor();
                if(propertyId == PropertyIds.FWPFormDOEFieldOrganization)
                    return Properties.DOEFieldOrganizationProperty.GetDescriptor();
                if(propertyId == PropertyIds.FWPFormContractorName)
                    return Properties.ContractorNameProperty.GetDescriptor();
                // Ids not handled above, such as those of the base form info, go to the base
                // descriptor.
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// Abstract, with a private protected constructor, so it cannot be instantiated. Only
        /// derived classes in this assembly can inherit from it, and it serves as a namespace for
        /// the descriptor types.
        /// </summary>
        public new abstract class Properties : FWPFormInfo.Properties
        {
            private protected Properties() { }

            /// <summary>
            /// Base for the five FWPFormProposalField descriptors. It marks each of them as
            /// required.
            /// </summary>
            public abstract class ProposalFieldProperty : BOPropertyDescriptor<DefaultFWPFormInfo, FWPFormProposalField>
            {
                public ProposalFieldProperty(BOPropertyId id) : base(id) { }

                /// <summary>
                /// Sealed so no derived descriptor can make a proposal field optional. The bool
                /// converts to the attribute type returned.
                /// </summary>
                protected sealed override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                    => true;
            }

            /// <summary>
            /// Each descriptor below follows one pattern: a private constructor bound to one
            /// property id, a single static instance returned by GetDescriptor, and Core methods
            /// that go straight to one buffer field.
            /// </summary>
            public sealed class WorkProposalNumberProperty : ProposalFieldProperty
            {
                /// <summary>
                /// Hides the inherited GetDescriptor with a typed version. Every call returns the
                /// same instance.
                /// </summary>
                public static new WorkProposalNumberProperty GetDescriptor() => sharedDescriptor;
                private WorkProposalNumberProperty()
                    : base(PropertyIds.FWPFormWorkProposalNumber)
                { }
                protected override BOPropertyValue<FWPFormProposalField> CoreGetValue(DefaultFWPFormInfo component) =>
                    component.dataBuffer.WorkProposalNumber;
                /// <summary>
                /// Only value.Value is stored in the buffer; nothing else carried by the
                /// BOPropertyValue is kept.
                /// </summary>
                protected override void CoreSetValue(DefaultFWPFormInfo component, BOPropertyValue<FWPFormProposalField> value) =>
                    component.dataBuffer.WorkProposalNumber = value.Value;
                /// <summary>
                /// Created once when the type is initialized. The constructor is private, so no
                /// other instance exists.
                /// </summary>
                private static readonly WorkProposalNumberProperty sharedDescriptor = new WorkProposalNumberProperty();
            }

            /// <summary>
            /// Same pattern as WorkProposalNumberProperty, bound to the revision number field.
            /// </summary>
            public sealed class RevisionNumberProperty : ProposalFieldProperty
            {
                public static new RevisionNumberProperty GetDescriptor() => sharedDescriptor;
                private RevisionNumberProperty()
                    : base(PropertyIds.FWPFormRevisionNumber)
                { }
                protected override BOPropertyValue<FWPFormProposalField> CoreGetValue(DefaultFWPFormInfo component) =>
                    component.dataBuffer.RevisionNumber;
                protected override void CoreSetValue(DefaultFWPFormInfo component, BOPropertyValue<FWPFormProposalField> value) =>
                    component.dataBuffer.RevisionNumber = value.Value;
                private static readonly RevisionNumberProperty sharedDescriptor = new RevisionNumberProperty();
            }

            /// <summary>
            /// Same pattern, bound to the work proposal title field.
            /// </summary>
            public sealed class WorkProposalTitleProperty : ProposalFieldProperty
            {
                public static new WorkProposalTitleProperty GetDescriptor() => sharedDescriptor;
                private WorkProposalTitleProperty()
                    : base(PropertyIds.FWPFormWorkProposalTitle)
                { }
                protected override BOPropertyValue<FWPFormProposalField> CoreGetValue(DefaultFWPFormInfo component) =>
                    component.dataBuffer.WorkProposalTitle;
                protected override void CoreSetValue(DefaultFWPFormInfo component, BOPropertyValue<FWPFormProposalField> value) =>
                    component.dataBuffer.WorkProposalTitle = value.Value;
                private static readonly WorkProposalTitleProperty sharedDescriptor = new WorkProposalTitleProperty();
            }

            /// <summary>
            /// Same pattern, bound to the STARS accounting flex field, which is built with the
            /// CustomerRFQ field type.
            /// </summary>
            public sealed class STARSAccountingFlexFieldProperty : ProposalFieldProperty
            {
                public static new STARSAccountingFlexFieldProperty GetDescriptor() => sharedDescriptor;
                private STARSAccountingFlexFieldProperty()
                    : base(PropertyIds.FWPFormSTARSAccountingFlexField)
                { }
                protected override BOPropertyValue<FWPFormProposalField> CoreGetValue(DefaultFWPFormInfo component) =>
                    component.dataBuffer.STARSAccountingFlexField;
                protected override void CoreSetValue(DefaultFWPFormInfo component, BOPropertyValue<FWPFormProposalField> value) =>
                    component.dataBuffer.STARSAccountingFlexField = value.Value;
                private static readonly STARSAccountingFlexFieldProperty sharedDescriptor = new STARSAccountingFlexFieldProperty();
            }

            /// <summary>
            /// Same pattern, bound to the headquarters organization field, which is built with the
            /// BusinessUnit field type.
            /// </summary>
            public sealed class HeadquartersOrganizationProperty : ProposalFieldProperty
            {
                public static new HeadquartersOrganizationProperty GetDescriptor() => sharedDescriptor;
                private HeadquartersOrganizationProperty()
                    : base(PropertyIds.FWPFormHeadquartersOrganization)
                { }
                protected override BOPropertyValue<FWPFormProposalField> CoreGetValue(DefaultFWPFormInfo component) =>
                    component.dataBuffer.HeadquartersOrganization;
                protected override void CoreSetValue(DefaultFWPFormInfo component, BOPropertyValue<FWPFormProposalField> value) =>
                    component.dataBuffer.HeadquartersOrganization = value.Value;
                private static readonly HeadquartersOrganizationProperty sharedDescriptor = new HeadquartersOrganizationProperty();
            }

            /// <summary>
            /// A plain-text descriptor for a string field. Unlike the proposal descriptors, it has
            /// no required override here.
            /// </summary>
            public sealed class DOEFieldOrganizationWorkProposalReviewerNameProperty : BOPlainTextPropertyDescriptor<DefaultFWPFormInfo>
            {
                public static DOEFieldOrganizationWorkProposalReviewerNameProperty GetDescriptor() => sharedDescriptor;
                private DOEFieldOrganizationWorkProposalReviewerNameProperty()
                    : base(PropertyIds.FWPFormDOEFieldOrganizationWorkProposalReviewerName)
                { }
                protected override BOPropertyValue<string> CoreGetValue(DefaultFWPFormInfo component) =>
                    component.dataBuffer.DOEFieldOrganizationWorkProposalReviewerName;
                /// <summary>
                /// Stores the string as given, null included. Null is not replaced until
                /// ApplyDefaults runs with the Info flag.
                /// </summary>
                protected override void CoreSetValue(DefaultFWPFormInfo component, BOPropertyValue<string> value) =>
                    component.dataBuffer.DOEFieldOrganizationWorkProposalReviewerName = value.Value;
                private static readonly DOEFieldOrganizationWorkProposalReviewerNameProperty sharedDescriptor = new DOEFieldOrganizationWorkProposalReviewerNameProperty();
            }

            /// <summary>
            /// Same plain-text pattern, bound to the reviewer phone number, which is kept as free
            /// text with no format check here.
            /// </summary>
            public sealed class DOEFieldOrganizationWorkProposalReviewerPhoneNumberProperty : BOPlainTextPropertyDescriptor<DefaultFWPFormInfo>
            {
                public static DOEFieldOrganizationWorkProposalReviewerPhoneNumberProperty GetDescriptor() => sharedDescriptor;
                private DOEFieldOrganizationWorkProposalReviewerPhoneNumberProperty()
                    : base(PropertyIds.FWPFormDOEFieldOrganizationWorkProposalReviewerPhoneNumber)
                { }
                protected override BOPropertyValue<string> CoreGetValue(DefaultFWPFormInfo component) =>
                    component.dataBuffer.DOEFieldOrganizationWorkProposalReviewerPhoneNumber;
                protected override void CoreSetValue(DefaultFWPFormInfo component, BOPropertyValue<string> value) =>
                    component.dataBuffer.DOEFieldOrganizationWorkProposalReviewerPhoneNumber = value.Value;
                private static readonly DOEFieldOrganizationWorkProposalReviewerPhoneNumberProperty sharedDescriptor = new DOEFieldOrganizationWorkProposalReviewerPhoneNumberProperty();
            }

            /// <summary>
            /// Same plain-text pattern, bound to the field organization.
            /// </summary>
            public sealed class DOEFieldOrganizationProperty : BOPlainTextPropertyDescriptor<DefaultFWPFormInfo>
            {
                public static DOEFieldOrganizationProperty GetDescriptor() => sharedDescriptor;
                private DOEFieldOrganizationProperty()
                    : base(PropertyIds.FWPFormDOEFieldOrganization)
                { }
                protected override BOPropertyValue<string> CoreGetValue(DefaultFWPFormInfo component) =>
                    component.dataBuffer.DOEFieldOrganization;
                protected override void CoreSetValue(DefaultFWPFormInfo component, BOPropertyValue<string> value) =>
                    component.dataBuffer.DOEFieldOrganization = value.Value;
                private static readonly DOEFieldOrganizationProperty sharedDescriptor = new DOEFieldOrganizationProperty();
            }

            /// <summary>
            /// Same plain-text pattern, bound to the contractor name.
            /// </summary>
            public sealed class ContractorNameProperty : BOPlainTextPropertyDescriptor<DefaultFWPFormInfo>
            {
                public static ContractorNameProperty GetDescriptor() => sharedDescriptor;
                private ContractorNameProperty()
                    : base(PropertyIds.FWPFormContractorName)
                { }
                protected override BOPropertyValue<string> CoreGetValue(DefaultFWPFormInfo component) =>
                    component.dataBuffer.ContractorName;
                /// <summary>
                /// A null set here is stored as null. The company-name fallback is applied only by
                /// UpdateContent and ApplyDefaults, not on set.
                /// </summary>
                protected override void CoreSetValue(DefaultFWPFormInfo component, BOPropertyValue<string> value) =>
                    component.dataBuffer.ContractorName = value.Value;
                private static readonly ContractorNameProperty sharedDescriptor = new ContractorNameProperty();
            }
        }
    }

    /// <summary>
    /// Singleton holding the DOE form 4620 defaults. All of its behaviour comes from the generic
    /// base, with ReportDefaults and this type as the type arguments.
    /// </summary>
    [BMSingleton]
    public sealed class DefaultDOEForm4620Info : DOEForm4620Info<ReportDefaults, DefaultDOEForm4620Info>
    {
        /// <summary>
        /// Internal, so only code in this assembly can create the instance.
        /// </summary>
        internal DefaultDOEForm4620Info() { }
    }
}
