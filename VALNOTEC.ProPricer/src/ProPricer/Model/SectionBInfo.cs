/*
 * Models a proposal's section B data: a SectionBInfo entity bound to a Proposal that holds an
 * optional summary field definition, plus a SectionBElementCollection of SectionBElement rows,
 * each tied to one standard value of that field. Property reads and writes go through shared
 * descriptor singletons that act on the entity's data buffer, while UpdateContent and PushContent
 * convert between stored ids and resolved objects. Replacing the summary field deletes every
 * element, because an element may only hold a value that belongs to the current field. The
 * collection keeps a second index keyed by value, which serves lookups, duplicate checks and
 * deletion hooks.
 */
using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Entity that shares its id with the owning Proposal and carries the chosen summary field; its
    /// elements are reached through the parent's sub-entity manager.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    [BMRedirectParent]
    public sealed class SectionBInfo : BusinessEntity<SectionBInfoData, SectionBInfoDataBuffer, BOEditContext<SectionBInfoDataBuffer>>, IParentContent, INotifyChanged
    {
        /// <summary>
        /// Update command that folds consecutive updates of the same entity into a single list
        /// entry.
        /// </summary>
        sealed class UpdateCommand : Modification.EntityUpdate<SectionBInfo, SectionBInfoData>
        {
            internal UpdateCommand(EntityId id, SectionBInfoData data) : base(id, data)
            {
            }

            /// <summary>
            /// Only the last entry is examined: two updates in a row for the same entity end up as
            /// one entry holding the newer data, but any other command in between makes this one be
            /// appended.
            /// </summary>
            internal override void AddTo(ModificationList target)
            {
                var lastIndex = target.Count - 1;
                if (lastIndex >= 0 && target[lastIndex] is UpdateCommand lastUpdate && lastUpdate.Merge(this))
                {
                    // combined
                }
                else
                {
                    target.items.Add(this);
                }
            }

            /// <summary>
            /// Compares only the first data item's id; on a match that slot is overwritten with the
            /// newer data and true is returned, otherwise false tells AddTo to append.
            /// </summary>
            bool Merge(UpdateCommand other)
            {
                if (this.dataSet[0].Id != other.dataSet[0].Id)
                {
                    return false;
                }
                this.dataSet[0] = other.dataSet[0];
                return true;
            }
        }

        /// <summary>
        /// Maps the SummaryField property id to its shared descriptor and hands every other id to
        /// the base descriptor.
        /// </summary>
        internal sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.SummaryField) return Properties.SummaryFieldProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public abstract new class Properties : BusinessObject.Properties
        {
            protected Properties()
            {
            }

            public sealed class SummaryFieldProperty : BOReferencePropertyDescriptor<SectionBInfo, SummaryFieldDefinition>
            {
                /// <summary>
                /// The private constructor means this static instance is the only one, so every
                /// lookup returns the same descriptor.
                /// </summary>
                static readonly SummaryFieldProperty sharedDescriptor = new SummaryFieldProperty();

                public static SummaryFieldProperty GetDescriptor() => sharedDescriptor;

                private SummaryFieldProperty() : base(PropertyIds.SummaryField)
                {
                }

                protected override BOPropertyValue<SummaryFieldDefinition> CoreGetValue(SectionBInfo component)
                {
                    return component.dataBuffer.SummaryField;
                }

                /// <summary>
                /// Storing a new field also deletes all elements in the same edit context, since
                /// each element's value must come from the current field's value list.
                /// </summary>
                protected override void CoreSetValue(SectionBInfo component, BOPropertyValue<SummaryFieldDefinition> value)
                {
                    component.dataBuffer.SummaryField = value.Value;
                    component.Elements.DeleteAll(component.EditContext);
                }

                /// <summary>
                /// Null passes once the base check succeeds; a non-null definition whose
                /// IsValidForSectionB is false raises a BOPropertyException.
                /// </summary>
                protected override void EnsureValidValue(SectionBInfo component, BOPropertyValue<SummaryFieldDefinition> value)
                {
                    base.EnsureValidValue(component, value);
                    if (!value.HasValue) return;
                    if (!value.Value.IsValidForSectionB)
                    {
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.SectionBInfo_InvalidField);
                    }
                }
            }
        }

        /// <summary>
        /// Empty rule set, so validation adds nothing beyond the property descriptors' own checks.
        /// </summary>
        static readonly BOValidationRule[] rules = new BOValidationRule[0];

        Proposal parent;
        internal SectionBElementCollection elements;

        internal SectionBInfo()
        {
        }

        /// <summary>
        /// The parent is stored before the base Initialize runs, because UpdateContent resolves the
        /// field id through parent.SummaryFieldDefinitions; with null content a new data object
        /// flagged Master is used.
        /// </summary>
        internal void Initialize(Proposal parent, SectionBInfoData content)
        {
            OnPreinitialize(parent);
            var data = content ?? new SectionBInfoData { DataFlags = CoreDataFlags.Master };
            this.Initialize(data);
        }

        /// <summary>
        /// The entity takes the proposal's id, so update commands and the lock key both follow the
        /// parent's identity.
        /// </summary>
        void OnPreinitialize(Proposal parent)
        {
            this.parent = parent;
            this.OnPreInitialize();
            id = parent.Id;
        }

        public static BODescriptor GetDescriptor()
        {
            return BODescriptor.GetDescriptor<SectionBInfo>();
        }

        protected override BODescriptor GetComponentDescriptor()
        {
            return GetDescriptor();
        }

        public Proposal Parent => parent;

        /// <summary>
        /// Not a member of any collection, which matches GetParentCollection returning null.
        /// </summary>
        public VALNOTEC.Core.Null ParentCollection => null;

        internal Proposal ParentEntity => parent;

        protected sealed override CoreObject GetParentObject()
        {
            return parent;
        }

        protected sealed override CoreCollection GetParentCollection()
        {
            return null;
        }

        internal sealed override Modification GetUpdateCommand(SectionBInfoData data)
        {
            return new UpdateCommand(id, data);
        }

        protected override void OnInitializeNew()
        {
        }

        /// <summary>
        /// A missing id gives a null field; otherwise the id is resolved against the parent's
        /// summary field definitions.
        /// </summary>
        protected override void UpdateContent(SectionBInfoData source)
        {
            dataBuffer.SummaryField = source.SummaryFieldId.HasValue ?
                parent.SummaryFieldDefinitions.Resolve(source.SummaryFieldId.Value) : null;
        }

        /// <summary>
        /// A null field is written as a null id, the reverse of UpdateContent.
        /// </summary>
        protected override void PushContent(SectionBInfoData target)
        {
            target.SummaryFieldId = dataBuffer.SummaryField?.Id;
        }

        /// <summary>
        /// Sets the Master flag only, and only when the summary field differs from the original
        /// buffer.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        static bool MasterDataEquals(SectionBInfoDataBuffer x, SectionBInfoDataBuffer y)
        {
            return x.SummaryField == y.SummaryField;
        }

        public event EventHandler Changed;

        /// <summary>
        /// Base handling runs first, then subscribers to Changed are notified through SafeInvoke.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            Changed?.SafeInvoke(this);
        }

        /// <summary>
        /// Beyond the base checks, editing requires that the parent's summary field definitions are
        /// not being edited.
        /// </summary>
        protected override void EnsureCanEdit()
        {
            base.EnsureCanEdit();
            this.EnsureStateCondition(!this.Parent.SummaryFieldDefinitions.IsEditing());
        }

        /// <summary>
        /// Lock key built from the parent's id cast to Guid, matching the id taken in
        /// OnPreinitialize.
        /// </summary>
        protected override LockKey GetLockKey()
        {
            return LockKey.Create<SectionBInfo>((Guid)parent.Id);
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        /// <summary>
        /// When a summary field value is being deleted, the matching element, if one exists,
        /// deletes its content in the same transaction; the cast means the value must be a
        /// SummaryFieldStandardValue.
        /// </summary>
        internal void OnValueDeleting(ISummaryFieldValue value, Transaction transaction)
        {
            Elements.FindInternal((SummaryFieldStandardValue)value)?.DeleteContent(transaction);
        }

        public SummaryFieldDefinition SummaryField
        {
            get { return Properties.SummaryFieldProperty.GetDescriptor().GetValue(this); }
            set { Properties.SummaryFieldProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Resolved through the parent's sub-entity manager on each access.
        /// </summary>
        public SectionBElementCollection Elements => Parent.SubEntityManager.SectionBInfo.Element.ResolveCollection(this);
    }

    /// <summary>
    /// Element collection of a SectionBInfo, kept in step with a value-keyed index so that each
    /// summary field value maps to at most one element.
    /// </summary>
    public sealed class SectionBElementCollection : BusinessEntity<SectionBInfo, SectionBElementCollection, SectionBElement, SectionBElementData, SectionBElementDataBuffer, BOEditContext<SectionBElementDataBuffer>>.BMCollection, VALNOTEC.Core.IMapper<SectionBElement, SummaryFieldStandardValue>
    {
        /// <summary>
        /// Keyed by each element's Value, which this collection supplies as the mapper; every
        /// storage override below updates it next to the base storage.
        /// </summary>
        KeyedSetBuffer<SummaryFieldStandardValue, SectionBElement> valueIndex;

        private SectionBElementCollection()
        {
        }

        internal new VALNOTEC.ProPricer.Model.Core.Managers.SectionBElementManager Manager => (VALNOTEC.ProPricer.Model.Core.Managers.SectionBElementManager)base.Manager;

        SummaryFieldStandardValue VALNOTEC.Core.IMapper<SectionBElement, SummaryFieldStandardValue>.Map(SectionBElement source)
        {
            return source.Value;
        }

        /// <summary>
        /// The index is created with the same capacity as the base storage.
        /// </summary>
        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            this.valueIndex = new KeyedSetBuffer<SummaryFieldStandardValue, SectionBElement>(capacity, this);
        }

        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();
            this.valueIndex.Clear();
        }

        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();
            this.valueIndex = null;
        }   

        protected override void CoreAddItem(SectionBElement item)
        {
            base.CoreAddItem(item);
            this.valueIndex.Add(item);
        }

        /// <summary>
        /// Removal uses item.Value as the key, which cannot drift because Value has a private
        /// setter.
        /// </summary>
        protected override void CoreRemoveItem(SectionBElement item)
        {
            base.CoreRemoveItem(item);
            this.valueIndex.Remove(item.Value);
        }

        /// <summary>
        /// Wraps the lookup in an accessible scope that is disposed afterwards; internal callers
        /// use FindInternal to skip the scope.
        /// </summary>
        public SectionBElement Find(SummaryFieldStandardValue value)
        {
            using (var scope = OpenAccessibleScope())
            {
                return FindInternal(value);
            }
        }

        internal SectionBElement FindInternal(SummaryFieldStandardValue value)
        {
            // Yields null when no element holds the value.
            return this.valueIndex.Find(value).GetValueOrDefault();
        }

        /// <summary>
        /// Drops the element from storage directly, without an edit; nothing happens if no element
        /// holds the value.
        /// </summary>
        internal void OnExternalDelete(SummaryFieldStandardValue value)
        {
            var item = FindInternal(value);
            if (item != null) CoreRemoveItem(item);
        }

        /// <summary>
        /// SectionBElement.OnInitializeNew expects its initialization state to be a
        /// SummaryFieldStandardValue of the parent's current summary field that no other element
        /// uses yet.
        /// </summary>
        public SectionBElement AddNew(IEditClient client, SummaryFieldStandardValue value)
        {
            return this.AddNewCore(client, value);
        }
    }

    /// <summary>
    /// One section B row per summary field value, carrying contract type, comments, quantity and
    /// unit.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    [BMCollectionIsAutoLoadable(true)]
    public sealed class SectionBElement : BusinessEntity<SectionBInfo, SectionBElementCollection, SectionBElement, SectionBElementData, SectionBElementDataBuffer, BOEditContext<SectionBElementDataBuffer>>.BMObject
    {
        sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.ContractType) return Properties.ContractTypeProperty.GetDescriptor();
                if (propertyId == PropertyIds.Comments) return Properties.CommentsProperty.GetDescriptor();
                if (propertyId == PropertyIds.Quantity) return Properties.QuantityProperty.GetDescriptor();
                if (propertyId == PropertyIds.Unit) return Properties.UnitProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// Values and BaseField are other names for Master2 and Master3, and All merges them with
        /// Master; UpdateModificationFlags in this class sets only Master.
        /// </summary>
        internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            public const CoreDataFlags Values = CoreDataFlags.Master2;
            public const CoreDataFlags BaseField = CoreDataFlags.Master3;
            internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Master2 | CoreDataFlags.Master3;
        }

        public abstract new class Properties : BusinessObject.Properties
        {
            protected Properties()
            {
            }

            public sealed class ContractTypeProperty : BOEnumPropertyDescriptor<SectionBElement, SectionBInfoContractType>
            {
                static readonly ContractTypeProperty sharedDescriptor = new ContractTypeProperty();

                public static ContractTypeProperty GetDescriptor() => sharedDescriptor;

                private ContractTypeProperty() : base(PropertyIds.ContractType)
                {
                }

                protected override BOPropertyValue<SectionBInfoContractType> CoreGetValue(SectionBElement component)
                {
                    return component.dataBuffer.ContractType;
                }

                protected override void CoreSetValue(SectionBElement component, BOPropertyValue<SectionBInfoContractType> value)
                {
                    component.dataBuffer.ContractType = value.Value;
                }
            }

            public sealed class CommentsProperty : BOCommentsPropertyDescriptor<SectionBElement>
            {
                static readonly CommentsProperty sharedDescriptor = new CommentsProperty();

                public static CommentsProperty GetDescriptor() => sharedDescriptor;

                private CommentsProperty()
                {
                }

                protected sealed override BOPropertyValue<string> CoreGetValue(SectionBElement component)
                {
                    return component.dataBuffer.Comments;
                }

                protected sealed override void CoreSetValue(SectionBElement component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Comments = value.Value;
                }
            }

            public sealed class QuantityProperty : BOIntegerPropertyDescriptor<SectionBElement, int>
            {
                static readonly QuantityProperty sharedDescriptor = new QuantityProperty();

                public static QuantityProperty GetDescriptor() => sharedDescriptor;

                private QuantityProperty() : base(PropertyIds.Quantity)
                {
                }

                /// <summary>
                /// Quantity must always be given.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                /// <summary>
                /// Lower bound 0 inclusive with no upper bound: 0 is accepted, -1 is out of range.
                /// </summary>
                protected override ValueRange<int> CoreGetRange(IComponentContext context)
                {
                    return Range(0, null, RangeBounds.Inclusive);
                }

                protected override BOPropertyValue<int> CoreGetValue(SectionBElement component)
                {
                    return component.dataBuffer.Quantity;
                }

                protected override void CoreSetValue(SectionBElement component, BOPropertyValue<int> value)
                {
                    component.dataBuffer.Quantity = value.Value;
                }
            }

            public sealed class UnitProperty : BOPlainTextPropertyDescriptor<SectionBElement>
            {
                static readonly UnitProperty sharedDescriptor = new UnitProperty();

                public static UnitProperty GetDescriptor() => sharedDescriptor;

                private UnitProperty() : base(PropertyIds.Unit)
                {
                }

                /// <summary>
                /// Unit text is capped at 255 characters.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    return 255;
                }

                protected override BOPropertyValue<string> CoreGetValue(SectionBElement component)
                {
                    return component.dataBuffer.Unit;
                }

                protected override void CoreSetValue(SectionBElement component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Unit = value.Value;
                }
            }
        }

        static BOValidationRule[] rules = new BOValidationRule[0];

        private SectionBElement()
        {
        }

        internal VALNOTEC.ProPricer.Model.Core.Managers.SectionBElementManager SubEntityManager => parentCollection.Manager;

        /// <summary>
        /// Fixed when the element is created or loaded, and the collection index is keyed by it.
        /// </summary>
        public SummaryFieldStandardValue Value { get; private set; }

        /// <summary>
        /// Throws InvalidOperationException if the value is null or its Parent is not the same
        /// object as the current summary field, and DuplicateKeyException if another element
        /// already holds it; Value is set before base initialization runs.
        /// </summary>
        protected override void OnInitializeNew()
        {
            var value = (SummaryFieldStandardValue)editContext.InitializationState;
            if (value is null || !ReferenceEquals(value.Parent, this.Parent.SummaryField)) throw new InvalidOperationException();
            if (this.parentCollection.FindInternal(value) != null) throw new DuplicateKeyException();
            Value = value;
            base.OnInitializeNew();
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        protected override void UpdateModificationFlags()
        {
            // Any difference between the buffer and the original buffer sets the Master flag.
            editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.DataEquals(editContext.OriginalDataBuffer));
        }

        /// <summary>
        /// The value id is resolved through the parent's current summary field, so that field must
        /// be set before elements are loaded.
        /// </summary>
        protected override void UpdateContent(SectionBElementData source)
        {
            Value = Parent.SummaryField.ValueList.Resolve(source.ValueId);
            dataBuffer.UpdateContent(source);
        }

        /// <summary>
        /// Writes the value id, then lets the buffer push the remaining fields.
        /// </summary>
        protected override void PushContent(SectionBElementData target)
        {
            target.ValueId = Value.Id;
            dataBuffer.PushContent(target);
        }

        public SectionBInfoContractType ContractType
        {
            get { return Properties.ContractTypeProperty.GetDescriptor().GetValue(this); }
            set { Properties.ContractTypeProperty.GetDescriptor().SetValue(this, value); }
        }

        public string Comments
        {
            get { return Properties.CommentsProperty.GetDescriptor().GetValue(this); }
            set { Properties.CommentsProperty.GetDescriptor().SetValue(this, value); }
        }

        public int Quantity
        {
            get { return Properties.QuantityProperty.GetDescriptor().GetValue(this); }
            set { Properties.QuantityProperty.GetDescriptor().SetValue(this, value); }
        }

        public string Unit
        {
            get { return Properties.UnitProperty.GetDescriptor().GetValue(this); }
            set { Properties.UnitProperty.GetDescriptor().SetValue(this, value); }
        }
    }
}
