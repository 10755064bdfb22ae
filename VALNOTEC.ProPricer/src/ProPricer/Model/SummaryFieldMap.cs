/*
 * Keeps, per proposal, which summary field values are selected and which base field each of the
 * proposal's summary field definitions points to. When editing begins, the edit context takes a
 * snapshot that maps each definition to its current base field. Modification flags then compare
 * the data buffer with its original, and the definitions' live base fields with that snapshot. On
 * save, an undo command that restores the snapshot values is pushed first. Then each definition
 * whose base field has changed gets a master update in the same transaction. Selection queries,
 * selection changes and reactions to deleted fields or values are handed to a helper built from
 * the data buffer.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
    using System.Linq;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EditContexts;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.General;

    [BODescriptorType(typeof(SummaryFieldMap.Descriptor))]
    public sealed class SummaryFieldMap : BusinessEntity<SummaryFieldMapData, SummaryFieldMapDataBuffer, SummaryFieldMapEditContext>, INotifyChanged, IParentContent, Replication.ILibraryReferenceContainer
    {
        #region Data Structure and Editing

        internal sealed class DataFlags : BusinessEntity.DataFlags
        {
            /// <summary>
            /// Selection state lives in the Detail part of the data, so Selection is another name
            /// for that flag.
            /// </summary>
            internal const CoreDataFlags Selection = CoreDataFlags.Detail;
            internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail;

            /// <summary>
            /// Detail2 lies outside SupportedDataFlags; it is used only as a modification flag for
            /// pending base-field changes, separate from the Detail comparison of the buffer.
            /// </summary>
            internal static CoreDataFlags BaseFieldInfo { get { return CoreDataFlags.Detail2; } }
        }

        #endregion
        #region Initialization

        private Proposal parent;

        private SummaryFieldMap() { }

        /// <summary>
        /// The map takes its proposal's id as its own, so there is one map per proposal; GetLockKey
        /// uses the same id.
        /// </summary>
        private void OnPreinitialize(Proposal parent)
        {
            this.parent = parent;
            this.OnPreInitialize();
            this.id = parent.Id;
        }

        internal void Initialize(Proposal parent, SummaryFieldMapData content)
        {
            this.OnPreinitialize(parent);
            // With no stored content, the map starts from empty data marked Master|Detail, so it
            // counts as fully loaded rather than partly fetched.
            this.Initialize(content ?? new SummaryFieldMapData() { DataFlags = CoreDataFlags.Master | CoreDataFlags.Detail });
        }

        public static BODescriptor GetDescriptor()
        {
            return BODescriptor.GetDescriptor<SummaryFieldMap>();
        }

        protected override BODescriptor GetComponentDescriptor()
        {
            return SummaryFieldMap.GetDescriptor();
        }

        internal sealed class Descriptor : BODescriptor
        {
        }

        #endregion
        #region Structure

        public Proposal Parent { get { return this.parent; } }
        public Null ParentCollection { get { return null; } }
        internal Proposal ParentEntity { get { return this.parent; } }
        protected sealed override CoreObject GetParentObject() { return this.parent; }
        protected sealed override CoreCollection GetParentCollection() { return null; }

        internal sealed override CoreDataFlags SupportedDataFlags
        {
            get { return CoreDataFlags.Master | CoreDataFlags.Detail; }
        }

        internal sealed override Modification GetUpdateCommand(SummaryFieldMapData data)
        {
            return new UpdateModification(this.id, data);
        }

        private sealed class UpdateModification : Modification.EntityUpdate<SummaryFieldMap, SummaryFieldMapData>
        {
            internal UpdateModification(EntityId id, SummaryFieldMapData data) : base(id, data) { }

            /// <summary>
            /// Scans from the end and removes at most one earlier UpdateModification, the last one
            /// found, before appending this one. For example, [A, U1, B] becomes [A, B, U2], so the
            /// list carries only the latest map update.
            /// </summary>
            internal override void AddTo(ModificationList target)
            {
                for (var i = target.items.Count - 1; i >= 0; i--)
                {
                    if (target.items[i] is UpdateModification)
                    {
                        target.items.RemoveAt(i);
                        break;
                    }
                }
                target.items.Add(this);
            }
        }

        #endregion
        #region State Management

        protected override void OnInitializeNew()
        {

        }

        /// <summary>
        /// Snapshot of the base-field links as they stood when editing started;
        /// BaseFieldInfoChanged and OnSave compare against it.
        /// </summary>
        protected override void InitializeEditContext()
        {
            base.InitializeEditContext();

            var map = new Map<SummaryFieldDefinition, SummaryFieldDefinition>();

            foreach (var f in this.Parent.SummaryFieldDefinitions.items)
            {
                var baseField = f.BaseFieldInternal;
                // Definitions without a base field are left out, so a lookup for them yields null
                // through GetValueOrDefault.
                if (baseField != null) map.Add(f, baseField);
            }

            this.editContext.BaseFieldInfo = map;
        }

        protected override void UpdateContent(SummaryFieldMapData source)
        {
            this.dataBuffer.UpdateContent(source);
        }

        protected override void PushContent(SummaryFieldMapData target)
        {
            this.dataBuffer.PushContent(target);
        }

        protected override void EnsureCanEdit()
        {
            base.EnsureCanEdit();

            // The map cannot be edited while the proposal's summary field definitions collection
            // is itself being edited.
            this.EnsureStateCondition(!this.Parent.SummaryFieldDefinitions.IsEditing());
        }

        protected override void UpdateModificationFlags()
        {
            this.editContext.SetModificationFlags(CoreDataFlags.Detail, !this.dataBuffer.DataEquals(this.editContext.OriginalDataBuffer));
            // The base-field flag is set apart from the Detail flag, because those links live on
            // the definitions and not in this buffer.
            this.editContext.SetModificationFlags(DataFlags.BaseFieldInfo, this.BaseFieldInfoChanged());
        }

        /// <summary>
        /// Returns true at the first definition whose buffered base field is not the same reference
        /// as its snapshot value. A definition absent from the snapshot and without a base field
        /// compares null with null and counts as unchanged.
        /// </summary>
        private bool BaseFieldInfoChanged()
        {
            var map = this.editContext.BaseFieldInfo;

            foreach (var field in this.Parent.SummaryFieldDefinitions.items)
            {
                var baseField = map.Find(field).GetValueOrDefault();
                if (!object.ReferenceEquals(field.DataBuffer.BaseField, baseField)) return true;
            }

            return false;
        }

        protected override void OnSave(Transaction transaction)
        {
            // Definitions are written only when the base-field flag is set; otherwise saving goes
            // straight to the base class.
            if (this.editContext.ModificationFlags[DataFlags.BaseFieldInfo])
            {
                var map = this.editContext.BaseFieldInfo;
                var target = this.Parent.SummaryFieldDefinitions;

                var undoCommand = new UndoBaseFieldsCommand(this);
                // The undo command goes into the transaction before any of the updates, and it is
                // filled while the loop below runs.
                transaction.Push(undoCommand, false);

                foreach (var field in target.items)
                {
                    var baseField = map.Find(field).GetValueOrDefault();
                    if (!object.ReferenceEquals(field.BaseFieldInternal, baseField))
                    {
                        // Records the snapshot value, so Execute on the undo command puts back the
                        // link that existed when editing started.
                        undoCommand.BaseFieldInfo.Add((field, baseField));

                        var masterData = new SummaryFieldDefinitionData();
                        // Only the Master3 part is sent, and it carries just the new base field
                        // id, or null when the link was cleared.
                        masterData.DataFlags = CoreDataFlags.Master3;
                        masterData.BaseFieldId = field.BaseFieldInternal?.Id;

                        var updateCmd = field.GetUpdateCommand(masterData);
                        transaction.Push(updateCmd, this.Parent);
                    }
                }

                // The flag is cleared once the updates are queued, so the modification flags no
                // longer report a pending base-field change.
                this.editContext.ModificationFlags[DataFlags.BaseFieldInfo] = false;
            }

            base.OnSave(transaction);
        }

        private sealed class UndoBaseFieldsCommand : UndoCommand<SummaryFieldMap>
        {
            public DequeBuffer<(SummaryFieldDefinition field, SummaryFieldDefinition baseField)> BaseFieldInfo;

            public UndoBaseFieldsCommand(SummaryFieldMap target) : base(target) { }

            /// <summary>
            /// Puts back on each field the base field it had before the save.
            /// </summary>
            public override void Execute()
            {
                foreach (var (field, baseField) in this.BaseFieldInfo)
                    field.BaseFieldInternal = baseField;
            }
        }

        #endregion
        #region Events

        public event EventHandler Changed;

        protected override void OnChanged()
        {
            base.OnChanged();

            // Raised after the base notification, for subscribers of this map alone.
            this.Changed.SafeInvoke(this);
        }

        #endregion
        #region Validation

        protected sealed override BOValidationRule[] GetValidationRules()
        {
            return Array<BOValidationRule>.Empty;
        }

        #endregion
        #region Security

        protected sealed override LockKey GetLockKey() { return LockKey.Create<SummaryFieldMap>(parent.Id); }

        #endregion
        #region Data Access

        internal void OnTitleTableChanged(SummaryFieldDefinition field, Transaction transaction)
        {
            this.dataBuffer.ProcessRelatedFieldTitleTableChange(field, transaction);
        }

        internal void OnDeleting(SummaryFieldDefinition field, Transaction transaction)
        {
            // Passing null as the value means the whole field is being deleted rather than one of
            // its values.
            this.dataBuffer.ProcessRelatedFieldOrValueDelete(field, transaction, null);
        }

        internal void OnValueDeleting(SummaryFieldDefinition field, ISummaryFieldValue value, Transaction transaction)
        {
            this.dataBuffer.ProcessRelatedFieldOrValueDelete(field, transaction, value);
        }

        internal void OnValuesChanged(SummaryFieldDefinition field, CoreCollectionChangeReason reason, ISummaryFieldValue value)
        {
            this.dataBuffer.ProcessRelatedFieldValuesChange(field, reason, value);
            // Unlike the deletion paths, which run inside a transaction, a change to the values
            // raises ContentChanged right away.
            this.ContentChanged();
        }

        #endregion
        #region Actions

        /// <summary>
        /// Checks run in this order: a field cannot be its own base, and returns false. A field
        /// that is not accessible or belongs to another proposal returns false. Clearing the link,
        /// or keeping the current base, returns true. A new base must be accessible, belong to this
        /// proposal and not satisfy IsRelatedToInternal against the field.
        /// </summary>
        public bool CanSetBaseField(SummaryFieldDefinition field, SummaryFieldDefinition value)
        {
            if (field == null) throw new ArgumentNullException(nameof(field));
            if (object.ReferenceEquals(value, field)) return false;

            using (var scope = this.OpenSynchronizationScope())
            {
                if (!field.IsAccessible() || !object.ReferenceEquals(field.Parent, this.Parent))
                    return false;

                if (value == null || object.ReferenceEquals(value, field.BaseFieldInternal))
                    return true;

                if (!value.IsAccessible() || !object.ReferenceEquals(value.Parent, this.Parent))
                    return false;

                return !value.IsRelatedToInternal(field);
            }
        }

        /// <summary>
        /// Read-only query under an accessible scope; the helper is built from the data buffer with
        /// the given value path.
        /// </summary>
        public bool? IsSelected(SummaryFieldDefinition field, Func<SummaryFieldDefinition, ISummaryFieldValue> path, bool allValues)
        {
            using (var scope = this.OpenAccessibleScope())
            {
                var helper = this.dataBuffer.CreateHelper(path, true);
                return helper.IsSelected(field, allValues);
            }
        }

        public bool Select(SummaryFieldDefinition field, Func<SummaryFieldDefinition, ISummaryFieldValue> path, bool allValues)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                // Selection changes need an active edit; ContentChanged is raised only when the
                // helper reports that something changed.
                this.EnsureIsEditing();

                if (!this.dataBuffer.CreateHelper(path, true).Select(field, allValues))
                    return false;

                this.ContentChanged();

                return true;
            }
        }

        public bool Deselect(SummaryFieldDefinition field, Func<SummaryFieldDefinition, ISummaryFieldValue> path, bool allValues)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsEditing();

                if (!this.dataBuffer.CreateHelper(path, true).Deselect(field, allValues))
                    return false;

                this.ContentChanged();

                return true;
            }
        }

        public bool IsValueValid(SummaryFieldDefinition field, Func<SummaryFieldDefinition, ISummaryFieldValue> values, bool checkRelated = false)
        {
            using (var scope = this.OpenAccessibleScope())
            {
                // A definition without relations is always valid and never reaches the helper.
                return !field.HasRelations() || this.IsValueValidInternal(field, values, checkRelated);
            }
        }

        internal bool IsValueValidInternal(SummaryFieldDefinition field, Func<SummaryFieldDefinition, ISummaryFieldValue> values, bool checkRelated = false)
        {
            return this.dataBuffer.CreateHelper(values, true).IsValueValid(field, checkRelated);
        }

        /// <summary>
        /// Library references held in the selection data are resolved by the data buffer.
        /// </summary>
        void Replication.ILibraryReferenceContainer.ResolveReferences(Replication.ProposalLibraryReferenceResolver resolver)
        {
            this.dataBuffer.ResolveReferences(resolver);
        }

        #endregion
    }
}
