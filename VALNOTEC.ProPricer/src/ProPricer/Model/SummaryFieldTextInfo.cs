/*
 * Ties a proposal to one summary field definition for a single task text category, and owns text
 * elements that belong to that pairing. The category is fixed at construction. The field passes
 * through FieldProperty, which checks that the definition is fit for summary text and then calls
 * SetField. SetField refuses a different field once any element has content. Only Master data is
 * tracked: on load, the stored field id is resolved against the proposal's definitions, and
 * changes are found by reference comparison. Elements come from the proposal's sub-entity manager
 * and are told of each change before Changed is raised.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
    using System.Diagnostics;
    using VALNOTEC.Core;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Managers;
    using VALNOTEC.ProPricer.Model.General;

    [BODescriptorType(typeof(SummaryFieldTextInfo.Descriptor))]
    public sealed class SummaryFieldTextInfo : BusinessEntity<SummaryFieldTextInfoData, SummaryFieldTextInfoDataBuffer, BOEditContext<SummaryFieldTextInfoDataBuffer>>, INotifyChanged
    {
        #region Structure

        public Null ParentCollection { get { return null; } }
        protected override CoreCollection GetParentCollection() { return null; }
        public Proposal Parent { get; }
        protected override CoreObject GetParentObject() { return this.Parent; }
        internal Proposal ParentEntity { get { return this.Parent; } }

        protected override void UpdateContent(SummaryFieldTextInfoData source)
        {
            // A missing field id leaves the field null instead of resolving anything.
            this.dataBuffer.Field = (source.FieldId.HasValue) ? this.Parent.SummaryFieldDefinitions.Resolve(source.FieldId.Value) : null;
        }

        protected override void PushContent(SummaryFieldTextInfoData target)
        {
            // Type is written from the immutable property, not from the buffer, because it never
            // changes after construction.
            target.Type = Type;
            target.FieldId = this.dataBuffer.Field?.Id;
        }

        protected override void UpdateModificationFlags()
        {
            this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
        }

        private static bool MasterDataEquals(SummaryFieldTextInfoDataBuffer x, SummaryFieldTextInfoDataBuffer y)
        {
            // Reference identity is enough, since field ids are resolved to shared definition
            // instances.
            return object.ReferenceEquals(x.Field, y.Field);
        }

        internal override Modification GetCreateCommand(SummaryFieldTextInfoData data)
        {
            // The create command carries the parent proposal's id along with the info's own id and
            // data.
            return new Modification.SummaryFieldTextInfoCreate(this.id, data, this.Parent.Id);
        }

        internal override Modification GetUpdateCommand(SummaryFieldTextInfoData data)
        {
            return new Modification.SummaryFieldTextInfoUpdate(this.id, data);
        }

        protected override void DisposeChildContent()
        {
            // Disposal of child elements is handed to the proposal-level manager that owns them.
            this.SubEntityManager.DisposeChildContent(this);
        }

        internal SummaryFieldTextInfoManager SubEntityManager
        {
            get { return this.Parent.SubEntityManager.SummaryFieldTextInfo; }
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Creates a new info and commits it at once. Parent and Type are set before
        /// OnPreInitialize, then InitializeNew and EndEdit run with the current edit client, or
        /// null when there is none.
        /// </summary>
        internal SummaryFieldTextInfo(Proposal parent, TaskTextCategory type)
        {
            this.Parent = parent;
            this.Type = type;

            this.OnPreInitialize();
            this.InitializeNew(null);
            this.EndEdit(EditClient.Current?.Client);
        }

        internal SummaryFieldTextInfo(Proposal parent, DataRecord<SummaryFieldTextInfoData> content)
        {
            this.Parent = parent;
            // On load, the category comes from the stored record instead of a caller argument.
            this.Type = content.Data.Type;

            this.OnPreInitialize();
            this.Initialize(content);
        }

        public static BODescriptor GetDescriptor()
        {
            return BODescriptor.GetDescriptor<SummaryFieldTextInfo>();
        }

        protected sealed override BODescriptor GetComponentDescriptor()
        {
            return SummaryFieldTextInfo.GetDescriptor();
        }

        #endregion
        #region Events

        public event EventHandler Changed;

        protected override void OnChanged()
        {
            // Elements are notified only if their collection has already been resolved, and before
            // the base class and subscribers.
            this.elements?.OnParentChanged();
            base.OnChanged();
            this.Changed.SafeInvoke(this);
        }

        #endregion
        #region Validation

        protected override BOValidationRule[] GetValidationRules()
        {
            return Array<BOValidationRule>.Empty;
        }

        #endregion
        #region Security

        protected override LockKey GetLockKey()
        {
            // The lock uses the proposal id alone, so it is shared with every other lock created
            // from that id.
            return LockKey.Create<SummaryFieldTextInfo>(this.Parent.Id);
        }

        protected override PermissionSet GetPermissionsCore()
        {
            // Permissions follow the proposal's task input info target, not a target of their own.
            return SecurityManager.GetPermissions(SecurityTarget.Proposal_TaskInputInfo, this.GetSecurityContext());
        }

        #endregion
        #region Property Descriptors

        public abstract class Properties : BusinessObject.Properties
        {
            private Properties() { }

            public sealed class FieldProperty : BOReferencePropertyDescriptor<SummaryFieldTextInfo, SummaryFieldDefinition>
            {
                /// <summary>
                /// A single shared descriptor instance serves every SummaryFieldTextInfo.
                /// </summary>
                public static FieldProperty GetDescriptor() { return FieldProperty.sharedDescriptor; }

                private FieldProperty() : base(PropertyIds.SummaryField) { }

                protected override BOPropertyValue<SummaryFieldDefinition> CoreGetValue(SummaryFieldTextInfo component)
                {
                    return component.FieldInternal;
                }

                protected override void CoreSetValue(SummaryFieldTextInfo component, BOPropertyValue<SummaryFieldDefinition> value)
                {
                    component.SetField(value.Value);
                }

                protected override void EnsureValidValue(SummaryFieldTextInfo component, BOPropertyValue<SummaryFieldDefinition> value)
                {
                    base.EnsureValidValue(component, value);

                    // After the base check, a null field is accepted; a non-null field must report
                    // IsValidForSummaryFieldText or a BOPropertyException is thrown.
                    if (!value.HasValue) return;

                    if (!value.Value.IsValidForSummaryFieldText)
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.SummaryFieldTextInfo_InvalidField);
                }

                private static readonly FieldProperty sharedDescriptor = new FieldProperty();
            }
        }

        internal sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // Only the SummaryField id is answered here; any other id goes to the base
                // descriptor.
                if(propertyId == PropertyIds.SummaryField) return Properties.FieldProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Reads and writes go through the property descriptor, so validation and SetField apply;
        /// FieldInternal reads the buffer directly.
        /// </summary>
        public SummaryFieldDefinition Field
        {
            get { return Properties.FieldProperty.GetDescriptor().GetValue(this); }
            set { Properties.FieldProperty.GetDescriptor().SetValue(this, value); }
        }

        private void SetField(SummaryFieldDefinition value)
        {
            // Setting the same reference is a no-op even when elements have content; a different
            // field is refused once any element has content.
            if (object.ReferenceEquals(this.dataBuffer.Field, value)) return;
            if (this.Elements.AnyHasContent()) throw new ProPricerException(BOExceptionMessage.SummaryFieldTextInfo_Field_Used);
            this.dataBuffer.Field = value;
        }

        internal SummaryFieldDefinition FieldInternal { get { return this.dataBuffer.Field; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public SummaryFieldTextElementCollection Elements
        {
            // Resolved through the manager on each access rather than cached by this getter.
            get { return this.SubEntityManager.Element.ResolveCollection(this); }
        }
        /// <summary>
        /// Read by OnChanged only when non-null.
        /// </summary>
        internal SummaryFieldTextElementCollection elements;

        public TaskTextCategory Type { get; }

        #endregion
    }
}
