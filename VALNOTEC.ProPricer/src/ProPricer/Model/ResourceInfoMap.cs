/*
 * Keeps, for one proposal, a set of mapping fields with their base-field links and their related
 * values, and edits, saves and undoes them through the business-entity framework. Initialize
 * attaches the map to its Proposal, builds the field collections and caches the parent's direct
 * rate table. UpdateContent and PushContent move field ids and base links (the Detail flag) and
 * buffered values (the Detail2 flag) between the DTO and the model. An edit snapshots each field's
 * id and base field; the snapshot drives the modification flags and the undo command, and it is
 * restored when the edit is not committed. Notifications from the proposal and the library are
 * passed on to the field collection and the data buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// The nested Descriptor class is declared as this entity's descriptor type, and GetDescriptor
    /// fetches the descriptor by the entity type.
    /// </summary>
    [Core.BODescriptorType(typeof(Descriptor))]
    public sealed class ResourceInfoMap : Core.EntityModels.BusinessEntity<Data.Core.DTO.ResourceInfoMapData, Core.DataBuffers.ResourceInfoMapDataBuffer, Core.EditContexts.ResourceInfoMapEditContext>, General.INotifyChanged, General.IParentContent, Replication.ILibraryReferenceContainer
    {
        /// <summary>
        /// Owning proposal, set in Initialize; the map also takes its id from it.
        /// </summary>
        private Proposal parent;
        internal ResourceInfoMapFieldCollection fields;
        /// <summary>
        /// Tree of related fields, created with a null second argument; PushContent walks it
        /// recursively to write the DTO field list.
        /// </summary>
        internal ResourceInfoMapRelatedFieldCollection relatedFields;
        /// <summary>
        /// Cached direct rate table of the parent's data buffer; UpdateDirectRateTable compares it
        /// by reference to detect a change.
        /// </summary>
        private General.IResourceRateTable directRateTable;

        /// <summary>
        /// Instances are not built directly; after creation they must go through
        /// Initialize(Proposal, content).
        /// </summary>
        private ResourceInfoMap()
        {
        }

        /// <summary>
        /// Parent must be assigned before the base Initialize runs, because OnInitialize calls
        /// UpdateDirectRateTable, which reads Parent.DataBuffer.
        /// </summary>
        internal void Initialize(Proposal parent, Data.Core.DTO.ResourceInfoMapData content)
        {
            this.parent = parent;
            // The map uses the proposal's id as its own, so its lock key and update commands carry
            // that id.
            id = parent.Id;
            OnPreInitialize();

            var _content = content;
            // With no stored content, an empty DTO flagged with all three supported flags is used
            // instead.
            if (content == null)
            {
                _content = new Data.Core.DTO.ResourceInfoMapData() { DataFlags = Data.Core.CoreDataFlags.Master | Data.Core.CoreDataFlags.Detail | Data.Core.CoreDataFlags.Detail2 };
            }

            Initialize(_content);
        }

        /// <summary>
        /// The rate table is cached first, and both field collections exist before base
        /// initialization continues.
        /// </summary>
        protected override void OnInitialize(Data.Core.DTO.ResourceInfoMapData content)
        {
            UpdateDirectRateTable();
            relatedFields = new ResourceInfoMapRelatedFieldCollection(this, null);
            fields = new ResourceInfoMapFieldCollection(this);

            base.OnInitialize(content);
        }

        protected override void OnDispose()
        {
            // Related fields are disposed before the field collection; the field reference is
            // passed by ref to CoreComponent.Dispose.
            relatedFields?.Dispose();
            General.CoreComponent.Dispose(ref fields);

            base.OnDispose();
        }

        public static General.BODescriptor GetDescriptor()
        {
            return General.BODescriptor.GetDescriptor<ResourceInfoMap>();
        }

        protected override General.BODescriptor GetComponentDescriptor()
        {
            return GetDescriptor();
        }

        //=================
        // Parent related:
        //=================

        public Proposal Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// The map hangs directly off the proposal rather than from a collection, so both this and
        /// GetParentCollection give null.
        /// </summary>
        public Null ParentCollection
        {
            get { return null; }
        }

        internal Proposal ParentEntity
        {
            get { return parent; }
        }

        protected sealed override General.CoreObject GetParentObject()
        {
            return parent;
        }

        protected sealed override General.CoreCollection GetParentCollection()
        {
            return null;
        }

        //===============
        // Abstractions:
        //===============

        internal sealed override Data.Core.CoreDataFlags SupportedDataFlags
        {
            // Master plus Detail (field ids and base links) and Detail2 (values), the same set as
            // DataFlags.All.
            get { return Data.Core.CoreDataFlags.Master | Data.Core.CoreDataFlags.Detail | Data.Core.CoreDataFlags.Detail2; }
        }

        internal sealed override Data.Core.Modification GetUpdateCommand(Data.Core.DTO.ResourceInfoMapData data)
        {
            // The update command merges with an earlier pending update of this map when it is
            // added to a modification list (see AddTo).
            return new UpdateModification(id, data);
        }

        protected override void OnInitializeNew()
        {
        }

        /// <summary>
        /// Snapshot of each field's id and base field, keyed by the field instance and sized to the
        /// current count; UpdateModificationFlags, OnSave and DisposeEditContext all read it.
        /// </summary>
        protected override void InitializeEditContext()
        {
            base.InitializeEditContext();

            var currentFields = fields;
            var fieldInfo = new Map<ResourceInfoMapField, (Data.EntityId Id, ResourceInfoMapField BaseField)>(currentFields.Count);
            foreach (var field in currentFields.items)
                fieldInfo.Add(field, (field.Id, field.BaseField));

            editContext.FieldInfo = fieldInfo;
        }

        protected override void DisposeEditContext(BOEditOperationResult editResult)
        {
            // The snapshot is cleared from the edit context and, for any result other than Commit,
            // the fields are put back to their snapshot ids and base links.
            base.DisposeEditContext(editResult);
            var fieldInfo = editContext.FieldInfo;
            if (fieldInfo != null)
            {
                editContext.FieldInfo = null;
                if (editResult != BOEditOperationResult.Commit)
                    RestoreFields(fieldInfo);
            }
        }

        /// <summary>
        /// Expects each current field to have an entry in the snapshot. field.Update reports
        /// whether it changed anything. One changed field raises only its own change; two or more
        /// each get a version bump and share one Refresh on the collection; with none changed,
        /// nothing is raised.
        /// </summary>
        private void RestoreFields(Map<ResourceInfoMapField, (Data.EntityId Id, ResourceInfoMapField BaseField)> fieldInfo)
        {
            var currentFields = fields;
            if (currentFields == null)
                return;

            var changed = new DequeBuffer<ResourceInfoMapField>();
            foreach (var field in currentFields.items)
            {
                var (oldId, oldBaseField) = fieldInfo[field];
                if (field.Update(oldId, oldBaseField))
                    changed.Add(field);
            }

            switch (changed.Count)
            {
                case 1:
                    changed[0].ContentChanged();
                    break;
                case > 1:
                    foreach (var field in changed)
                        field.contentVersion++;

                    currentFields.ContentChanged(General.CoreCollectionChangedEventArgs.Refresh);
                    break;
            }
        }

        /// <summary>
        /// Applies field ids and base links when Detail is set, and values when Detail2 is set.
        /// </summary>
        protected override void UpdateContent(Data.Core.DTO.ResourceInfoMapData source)
        {
            var currentFields = fields;
            if (source.dataFlags[Data.Core.CoreDataFlags.Detail])
            {
                // Every base link is cleared and versions bumped first, so links absent from the
                // source do not survive.
                foreach (var field in fields.items)
                {
                    field.SetBaseField(null);
                    field.contentVersion++;
                }

                // All ids are set in a pass of their own, so the later Resolve by id can find a
                // base field even when it appears after the field that points to it.
                foreach (var field in source.Fields)
                    currentFields.Resolve(field).SetId(field.Id);

                foreach (var field in source.Fields)
                {
                    if (field.BaseFieldId != null)
                        currentFields.Resolve(field.Id).SetBaseField(currentFields.Resolve(field.BaseFieldId.Value));
                }
            }

            if (source.dataFlags[Data.Core.CoreDataFlags.Detail2])
                dataBuffer.UpdateContent(source);

            // Refresh is raised only after both fields and values have been applied.
            if (source.dataFlags[Data.Core.CoreDataFlags.Detail])
                currentFields.ContentChanged(General.CoreCollectionChangedEventArgs.Refresh);
        }

        /// <summary>
        /// Writes field entries when Detail is set and values when Detail2 is set.
        /// </summary>
        protected override void PushContent(Data.Core.DTO.ResourceInfoMapData target)
        {
            if (target.dataFlags[Data.Core.CoreDataFlags.Detail])
                Process(RelatedFields);

            // Depth-first walk: each related field is added before its children, so a parent entry
            // always precedes the entries nested under it in target.Fields.
            void Process(ResourceInfoMapRelatedFieldCollection relatedFields)
            {
                foreach (var relatedField in relatedFields.items)
                {
                    // The field definition's id goes into ResFieldId or PrpResFieldId according to
                    // its type; for any other definition type both stay null.
                    var data = new Data.Core.DTO.ResourceInfoMapData.Field
                    {
                        Id = relatedField.Id,
                        Type = relatedField.Type,
                        BaseFieldId = relatedField.BaseField?.Id,
                        ResFieldId = (relatedField.Field as ResourceFieldDefinition)?.Id,
                        PrpResFieldId = (relatedField.Field as PrpResourceFieldDefinition)?.Id
                    };
                    target.Fields.Add(data);

                    Process(relatedField.RelatedFields);
                }
            }

            if (target.dataFlags[Data.Core.CoreDataFlags.Detail2])
                dataBuffer.PushContent(target);
        }

        /// <summary>
        /// Detail is marked when any field's id or base field differs from the snapshot. Detail2 is
        /// marked in that case too, and also when the data buffer no longer equals the original
        /// buffer.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            var fieldInfoChanged = FieldInfoChanged();
            editContext.SetModificationFlags(Data.Core.CoreDataFlags.Detail, fieldInfoChanged);
            editContext.SetModificationFlags(Data.Core.CoreDataFlags.Detail2, fieldInfoChanged || !dataBuffer.DataEquals(editContext.OriginalDataBuffer));

            bool FieldInfoChanged()
            {
                var fieldInfo = editContext.FieldInfo;
                // Uses the snapshot taken in InitializeEditContext, so it is valid only while an
                // edit is open.
                foreach (var field in fields.items)
                {
                    var (id, baseField) = fieldInfo[field];
                    if (field.Id != id || field.BaseField != baseField)
                        return true;
                }

                return false;
            }
        }

        protected override void OnSave(Data.Transaction transaction)
        {
            // The undo command is pushed only when field links changed, and it carries the
            // snapshot so undo can put them back. It is pushed before the base save.
            if (editContext.ModificationFlags[Data.Core.CoreDataFlags.Detail])
                transaction.Push(new UndoFieldsCommand(this) { FieldInfo = editContext.FieldInfo }, false);

            base.OnSave(transaction);
        }

        public event EventHandler Changed;

        protected override void OnChanged()
        {
            base.OnChanged();

            // Subscribers are notified after the base change handling has run.
            Changed?.SafeInvoke(this);
        }

        protected sealed override General.BOValidationRule[] GetValidationRules()
        {
            // The map defines no validation rules of its own.
            return Array<General.BOValidationRule>.Empty;
        }

        protected sealed override Data.Core.LockKey GetLockKey()
        {
            // Locks by the map's id, which is the proposal's id.
            return Data.Core.LockKey.Create<ResourceInfoMap>(id);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal General.IResourceRateTableElementCollection<General.IResourceRateTableElement> RateTableElements
        {
            // Null while no direct rate table is cached.
            get { return directRateTable?.Elements; }
        }

        /// <summary>
        /// Returns true only when the parent's table is a different instance; callers use this to
        /// skip work when nothing changed.
        /// </summary>
        private bool UpdateDirectRateTable()
        {
            var newDirectRateTable = Parent.DataBuffer.DirectRateTable;
            if (directRateTable == newDirectRateTable)
                return false;

            directRateTable = newDirectRateTable;
            return true;
        }

        internal void OnParentChanged()
        {
            // Only a replaced rate table causes the Resource field's values to be reset.
            if (!UpdateDirectRateTable())
                return;

            fields.Resource.Values.RaiseReset();
        }

        /// <summary>
        /// Reacts to a replaced direct rate table. Without relations on the Resource field only its
        /// values are reset. With relations, the buffered values are updated inside an edit.
        /// </summary>
        internal void OnParentDirectRateTableChanged()
        {
            if (!UpdateDirectRateTable())
                return;

            var resourceField = fields.Resource;
            if (!resourceField.HasRelations())
            {
                resourceField.Values.RaiseReset();
                return;
            }

            // EndEdit sits inside the try, so a failure while committing also cancels the edit
            // before the exception is rethrown.
            BeginEdit();
            try
            {
                dataBuffer.ProcessRelatedDirectRateTableChange();
                resourceField.Values.RaiseReset();

                EndEdit();
            }
            catch
            {
                CancelEdit();
                throw;
            }
        }

        internal void OnDeleting(General.IResourceFieldDefinition source, Data.Transaction transaction)
        {
            // Only a field matching the deleted definition is deleted; true is passed as the
            // second argument.
            fields.Find(source)?.Delete(transaction, true);
        }

        internal void OnChanged(General.IResourceFieldDefinitionCollection<General.IResourceFieldDefinition> source, General.CoreCollectionChangedEventArgs e)
        {
            fields.OnChanged(source, e);
        }

        /// <summary>
        /// A standard value belongs to the field of its parent definition; any other value counts
        /// as a value of the Resource field. Fields without relations hold no buffered mappings, so
        /// nothing is done for them.
        /// </summary>
        internal void OnDeleting(General.IResourceInfoValue source, Data.Transaction transaction)
        {
            ResourceInfoMapField field;
            switch (source)
            {
                case General.IResourceFieldStandardValue licFieldValue:
                    field = fields.Find(licFieldValue.Parent);
                    break;
                default:
                    field = fields.Resource;
                    break;
            }

            if (field == null || !field.HasRelations())
                return;

            dataBuffer.ProcessRelatedFieldValueDelete(field, source, transaction);
        }

        /// <summary>
        /// Routes a value-list change to its field in the same way as OnDeleting. ProcessChange may
        /// rewrite e and returns false to stop further handling.
        /// </summary>
        internal void OnChanged(General.ICoreCollection<General.IResourceInfoValue> source, General.CoreCollectionChangedEventArgs e)
        {
            ResourceInfoMapField field;
            switch (source)
            {
                case General.IResourceFieldStandardValueList<General.IResourceFieldStandardValue> fieldStandardValueList:
                    field = fields.Find(fieldStandardValueList.Parent);
                    break;
                default:
                    field = fields.Resource;
                    break;
            }

            if (field == null)
                return;

            if (!field.Values.ProcessChange(source, ref e))
                return;

            var valuesChanged = false;
            if (field.HasRelations())
            {
                // Only adds, removals and resets touch buffered mappings; e.Item is cast to
                // IResourceInfoValue for them.
                if (e.Reason.IsItemAdded() || e.Reason.IsItemRemoved() || e.Reason.IsReset())
                {
                    dataBuffer.ProcessRelatedFieldValuesChange(field, e.Reason, (General.IResourceInfoValue)e.Item);
                    valuesChanged = true;
                }
            }

            // The values event is raised before the map's own change, which follows only when
            // buffered mappings were updated.
            field.Values.RaiseChanged(e);
            if (valuesChanged)
                ContentChanged();
        }

        //=================
        // Public members:
        //=================

        public ResourceInfoMapFieldCollection Fields
        {
            get { return fields; }
        }

        public ResourceInfoMapRelatedFieldCollection RelatedFields
        {
            get { return relatedFields; }
        }

        /// <summary>
        /// Same link checks as SetBaseField but returns false instead of throwing. It runs neither
        /// the editing check nor the rule-usage check, so SetBaseField can still throw after this
        /// returns true.
        /// </summary>
        public bool CanSetBaseField(ResourceInfoMapField field, ResourceInfoMapField value)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));

            if (value == field)
                return false;

            using (this.OpenSynchronizationScope())
            {
                if (!field.IsAccessible() || field.Parent != this)
                    return false;

                if (value == null || value == field.BaseField)
                    return true;

                // If field is already a base of value, making value its base would form a loop, so
                // it is refused.
                return value.IsAccessible() && value.Parent == this && !field.IsBaseOf(value);
            }
        }

        /// <summary>
        /// Requires an open edit. Checks run before anything is changed: self link, field
        /// ownership, loop, and rule usage. The data buffer then gets the old base so it can adjust
        /// values.
        /// </summary>
        public void SetBaseField(ResourceInfoMapField field, ResourceInfoMapField value)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));

            using (this.OpenSynchronizationScope())
            {
                EnsureIsEditing();
                EnsureValidField(field);
                var oldBaseField = field.BaseField;
                // Setting the current base again is a no-op and raises no change.
                if (oldBaseField == value)
                    return;

                if (value != null)
                {
                    if (value == field)
                        throw new ProPricerException(string.Format(BOExceptionMessage.ResourceInfoMap_LinkToSelf, field.Name));

                    EnsureValidField(value);

                    if (field.IsBaseOf(value))
                        throw new ProPricerException(string.Format(BOExceptionMessage.ResourceInfoMap_LinkToRelated, field.Name, value.Name));
                }

                FieldRuleUsageCheck(field, value);

                field.SetBaseField(value);

                dataBuffer.ProcessBaseFieldChange(field, oldBaseField);
                field.ContentChanged();
            }
        }

        /// <summary>
        /// Returns false without throwing for a null or foreign field, a field without relations,
        /// or a missing buffer. Otherwise the buffer helper answers; its result may be null. path
        /// supplies the value to test for each field.
        /// </summary>
        public bool? IsSelected(ResourceInfoMapField field, Func<ResourceInfoMapField, General.IResourceInfoValue> path, bool allValues)
        {
            if (field == null)
                return false;

            using (this.OpenSynchronizationScope())
            {
                if (dataBuffer == null || field.Parent != this || !field.HasRelations())
                    return false;

                return dataBuffer.CreateHelper(path).IsSelected(field, allValues);
            }
        }

        /// <summary>
        /// Requires an open edit and a field of this map that has relations. Returns false and
        /// raises no change when the helper selects nothing new.
        /// </summary>
        public bool Select(ResourceInfoMapField field, Func<ResourceInfoMapField, General.IResourceInfoValue> path, bool allValues)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));

            using (this.OpenSynchronizationScope())
            {
                EnsureIsEditing();
                EnsureValidCorrelatedField(field);

                if (!dataBuffer.CreateHelper(path).Select(field, allValues))
                    return false;

                ContentChanged();
                return true;
            }
        }

        /// <summary>
        /// Counterpart of Select, with the same preconditions and change behavior.
        /// </summary>
        public bool Deselect(ResourceInfoMapField field, Func<ResourceInfoMapField, General.IResourceInfoValue> path, bool allValues)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));

            using (this.OpenSynchronizationScope())
            {
                EnsureIsEditing();
                EnsureValidCorrelatedField(field);

                if (!dataBuffer.CreateHelper(path).Deselect(field, allValues))
                    return false;

                ContentChanged();
                return true;
            }
        }

        /// <summary>
        /// Runs under the accessible scope rather than the synchronization scope;
        /// IsValueValidInternal skips the field checks for callers that already made them.
        /// </summary>
        public bool IsValueValid(ResourceInfoMapField field, Func<ResourceInfoMapField, object> values)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));

            using (OpenAccessibleScope())
            {
                EnsureValidCorrelatedField(field);

                return IsValueValidInternal(field, values);
            }
        }

        internal bool IsValueValidInternal(ResourceInfoMapField field, Func<ResourceInfoMapField, object> values)
        {
            return dataBuffer.IsValueValid(field, values);
        }

        /// <summary>
        /// The definition must belong to the proposal or to its library.
        /// </summary>
        public bool IsResourceBound(General.IResourceFieldDefinition field)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));

            using (OpenAccessibleScope())
            {
                field.EnsureIsAccessible();
                EnsureStateCondition(field.Parent == Parent || field.Parent == Parent.Library);

                return IsResourceBoundInternal(field);
            }
        }

        internal bool IsResourceBoundInternal(General.IResourceFieldDefinition field)
        {
            // Every definition counts as bound when the Resource field is not related; otherwise
            // it is bound when its map field is not a base of the Resource field.
            return !Fields.Resource.IsRelated() || IsResourceBoundCore(field);
        }

        /// <summary>
        /// Null means no filtering is needed, which matches IsResourceBoundInternal returning true
        /// for every field in that case.
        /// </summary>
        internal Func<General.IResourceFieldDefinition, bool> GetResourceBoundFieldFilter()
        {
            if (!Fields.Resource.IsRelated())
                return null;

            return IsResourceBoundCore;
        }

        private bool IsResourceBoundCore(General.IResourceFieldDefinition field)
        {
            return !Fields[field].IsBaseOf(Fields.Resource);
        }

        public General.ResourceMappingSet GetMappings(Func<General.IResourceInfoValue, bool> resourceFilter = null)
        {
            // The buffer builds the mapping set; resourceFilter is optional.
            using (OpenAccessibleScope())
                return dataBuffer.GetMappings(resourceFilter);
        }

        /// <summary>
        /// A correlated field is a valid field that also has relations.
        /// </summary>
        private void EnsureValidCorrelatedField(ResourceInfoMapField field)
        {
            EnsureValidField(field);
            EnsureStateCondition(field.HasRelations());
        }

        private void EnsureValidField(ResourceInfoMapField field)
        {
            field.EnsureIsAccessible();
            EnsureStateCondition(field.Parent == this);
        }

        /// <summary>
        /// Only related fields whose definition is a ResourceFieldDefinition are resolved, then the
        /// buffer resolves its own references.
        /// </summary>
        void Replication.ILibraryReferenceContainer.ResolveReferences(Replication.ProposalLibraryReferenceResolver resolver)
        {
            foreach (var field in Fields.items)
            {
                if (!field.HasRelations())
                    continue;

                if (field.Field is ResourceFieldDefinition rFieldData)
                    resolver.Resolve(rFieldData);
            }

            dataBuffer.ResolveReferences(resolver);
        }

        /// <summary>
        /// Runs only for Field-type fields without relations. It gathers the resource group
        /// assignments of every task, plus autogroups when ApplyAutogroups is set. For each
        /// derivative resource it throws if a rule is already set for either field.
        /// </summary>
        private void FieldRuleUsageCheck(ResourceInfoMapField field, ResourceInfoMapField value)
        {
            var checkField = field.Type == Data.ResourceInfoMapFieldType.Field && !field.HasRelations();
            var checkValue = value != null && value.Type == Data.ResourceInfoMapFieldType.Field && !value.HasRelations();
            if (!checkField && !checkValue)
                return;

            // Built lazily, so the task and autogroup collections are read only while the loop
            // below runs.
            IEnumerable<General.IResourceGroupAssignmentDefinition> assignments = Parent.Tasks.items.SelectMany(task => task.ResourceGroups.AsResourceGroupAssignmentDefinition<ResourceGroupAssignment>().ItemsCore<General.IResourceGroupAssignmentDefinition>());
            if (Parent.ApplyAutogroups)
                assignments = assignments.Concat(Parent.Autogroups.AsResourceGroupAssignmentDefinition<Autogroup>().ItemsCore<General.IResourceGroupAssignmentDefinition>());

            foreach (var assignment in assignments)
            {
                foreach (var derivativeResource in assignment.DerivativeResources.ItemsCore<General.IResourceGroupAssignmentDerivativeResourceDefinition>())
                {
                    if (checkField)
                        EnsureFieldRuleNotUsed(field, derivativeResource);

                    if (checkValue)
                        EnsureFieldRuleNotUsed(value, derivativeResource);
                }
            }
        }

        /// <summary>
        /// Resource fields are looked up in ResourceFields and all other fields in
        /// ResourceAssignmentFields. A rule other than the default means the field is in use.
        /// </summary>
        internal static void EnsureFieldRuleNotUsed(ResourceInfoMapField target, General.IResourceGroupAssignmentDerivativeResourceDefinition source)
        {
            General.IResourceFieldValueSet<ResourceFieldValueRule> fieldValues = target.IsResourceField() ? source.ResourceFields : source.ResourceAssignmentFields;
            if (fieldValues[target.Field].Rule != default)
                throw new ProPricerException(string.Format(BOExceptionMessage.ResourceInfoMap_FieldRuleMatchUsed, target.Name));
        }

        /// <summary>
        /// Names for the flags used by this map: Detail carries fields and Detail2 carries values.
        /// </summary>
        internal sealed class DataFlags : General.BusinessEntity.DataFlags
        {
            internal const Data.Core.CoreDataFlags Fields = Data.Core.CoreDataFlags.Detail;
            internal const Data.Core.CoreDataFlags Values = Data.Core.CoreDataFlags.Detail2;
            internal new const Data.Core.CoreDataFlags All = Data.Core.CoreDataFlags.Master | Fields | Values;
        }

        private sealed class UpdateModification : Data.Core.Modification.EntityUpdate<ResourceInfoMap, Data.Core.DTO.ResourceInfoMapData>
        {
            internal UpdateModification(Data.EntityId id, Data.Core.DTO.ResourceInfoMapData data) : base(id, data)
            {
            }

            /// <summary>
            /// Scans backwards for the nearest earlier update of this map. Parts this update lacks
            /// are copied from it, the earlier update is removed, and this one is appended.
            /// Example: the list holds U1 with Detail and Detail2, and U2 arrives with only
            /// Detail2; U2 takes U1's Fields and its Detail flag, and the list ends with U2 alone.
            /// </summary>
            internal override void AddTo(Data.Core.ModificationList target)
            {
                // A ref to the first record, so the copies below change this modification's own
                // data.
                ref var lastRecord = ref dataSet.Items[0];
                for (var i = target.items.Count - 1; i >= 0; i--)
                {
                    if (target.items[i] is UpdateModification existingModification)
                    {
                        ref var existingRecord = ref existingModification.dataSet.Items[0];
                        if (!lastRecord.Data.dataFlags[Data.Core.CoreDataFlags.Detail] && existingRecord.Data.dataFlags[Data.Core.CoreDataFlags.Detail])
                        {
                            lastRecord.Data.dataFlags[Data.Core.CoreDataFlags.Detail] = true;
                            lastRecord.Data.Fields = existingRecord.Data.Fields;
                        }

                        if (!lastRecord.Data.dataFlags[Data.Core.CoreDataFlags.Detail2] && existingRecord.Data.dataFlags[Data.Core.CoreDataFlags.Detail2])
                        {
                            lastRecord.Data.dataFlags[Data.Core.CoreDataFlags.Detail2] = true;
                            lastRecord.Data.Values = existingRecord.Data.Values;
                        }

                        target.items.RemoveAt(i);
                        // Only the nearest earlier update is merged.
                        break;
                    }
                    else if (target.items[i] is Data.Core.Modification.IEntityDelete entityDelete)
                    {
                        var type = General.CoreComponentDescriptor.GetComponentType(entityDelete.EntityInfo.ObjectType);
                        // A delete of a type listed in ReferencedTypes stops the scan, so an
                        // earlier update is not merged past that delete.
                        if (Array.IndexOf(ReferencedTypes, type) >= 0)
                            break;
                    }
                }

                // Appended whether or not anything was merged.
                target.items.Add(this);
            }

            /// <summary>
            /// Component types whose deletion blocks merging in AddTo.
            /// </summary>
            private static readonly General.CoreComponentType[] ReferencedTypes =
            {
                General.CoreComponentType.ResourceFieldDefinition, // linked from RIM.F.F
                General.CoreComponentType.PrpResourceFieldDefinition,

                General.CoreComponentType.ResourceFieldStandardValue, // linked from RIM.F.R.RS
                General.CoreComponentType.PrpResourceFieldStandardValue,

                General.CoreComponentType.DirectRateTableElement, // linked from RIM.F.R.RS.DRTE
                General.CoreComponentType.CompositeRateTableElement, // linked from RIM.F.R.RS.CRTE
                General.CoreComponentType.TMRateTableElement, // linked from RIM.F.R.RS.TMRTE

                General.CoreComponentType.LaborCategory // linked from RIM.F.R.RS.DRTE or RIM.F.R.RS.CRTE[.DRTE or .CRTE]* or RIM.F.R.RS.TMRTE
            };
        }

        internal sealed class Descriptor : General.BODescriptor
        {
            public Descriptor()
            {
            }
        }

        /// <summary>
        /// Undo entry that restores field ids and base links from the snapshot taken at save time.
        /// </summary>
        private sealed class UndoFieldsCommand : Data.Core.UndoCommand<ResourceInfoMap>
        {
            public Map<ResourceInfoMapField, (Data.EntityId Id, ResourceInfoMapField BaseField)> FieldInfo;

            public UndoFieldsCommand(ResourceInfoMap target) : base(target)
            {
            }

            public override void Execute()
            {
                // Does nothing once the map has been disposed.
                if (target.IsDisposed())
                    return;

                target.RestoreFields(FieldInfo);
            }
        }
    }
}
