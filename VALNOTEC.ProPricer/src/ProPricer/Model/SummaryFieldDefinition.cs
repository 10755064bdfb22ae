/*
 * Models one summary field definition of a proposal: its settings, the value each task holds for
 * it, and its base-field relations to other definitions in the same collection. Per-task values
 * live in ValueBuffer, keyed by task data buffer, and SetValue and SetValueAt keep each task's
 * title reference in step with the stored value. When an existing text field is saved with a
 * changed title table, or with validation newly switched on, HandleOnSave rewrites the affected
 * task values into titles. It pushes an undo command and an update carrying only the changed
 * values; otherwise the base save runs. The TitleTable and Validate descriptors use GetTextValues
 * to refuse settings that would leave text longer than MaxLength. Relation queries walk BaseField
 * chains, and RelatedFieldCollection scans the parent collection for direct dependants.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Besides the descriptor-based properties, the entity takes part in library reference
    /// resolution through ILibraryReferenceContainer, where only its title table is resolved.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    [BMCollectionIsAutoLoadable(false)]
    public sealed class SummaryFieldDefinition : Core.EntityModels.SummaryFieldDefinition<Proposal, SummaryFieldDefinitionCollection, SummaryFieldDefinition, SummaryFieldDefinitionData, SummaryFieldDefinitionDataBuffer>.BMObject, ILibraryReferenceContainer
    {
        internal SummaryFieldStandardValueList valueList;

        /// <summary>
        /// Holds at most one entry per task data buffer that currently has a value. SetValue
        /// removes an entry when the value becomes null, so Count is the number of tasks with a
        /// value. HandleOnSave and SetValueAt address entries by index.
        /// </summary>
        internal MapBuffer<TaskDataBuffer, SummaryFieldValue> ValueBuffer = new MapBuffer<TaskDataBuffer, SummaryFieldValue>(MapBufferOptions.None);

        private SummaryFieldDefinition()
        { }

        /// <summary>
        /// Taken from the parent collection; ValueList resolves its standard values through this
        /// manager.
        /// </summary>
        internal SummaryFieldDefinitionManager EntityManager => parentCollection.Manager;

        /// <summary>
        /// The effective permissions combine the base permissions with those granted for the
        /// proposal's summary-field-info target.
        /// </summary>
        protected override PermissionSet GetPermissionsCore() => SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_SummaryFieldInfo));

        /// <summary>
        /// Adds one rule to the base uniqueness check: the name may not match the proposal's
        /// TaskIdLabel, ignoring case. For example, if the label is "ID", the name "id" fails and
        /// the error is recorded on the sender.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            if (!base.ValidateUniqueKeyRule(sender, ref errorInfo))
                return false;

            if (dataBuffer.Name.Equals(ParentProposal.TaskIdLabel, StringComparison.OrdinalIgnoreCase))
            {
                sender.SetErrorInfo(this, ref errorInfo);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Master is raised when any data differs from the original. Master3, named BaseField in
        /// DataFlags, is raised separately when the base field is a different object, compared by
        /// reference.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.DataEquals(editContext.OriginalDataBuffer));

            editContext.SetModificationFlags(CoreDataFlags.Master3, !(dataBuffer.BaseField == editContext.OriginalDataBuffer.BaseField));
        }

        /// <summary>
        /// Tasks are loaded before editing starts, because the value checks and the rewrite on save
        /// read ValueBuffer, which only holds values of loaded tasks.
        /// </summary>
        protected override void EnsureCanEdit()
        {
            base.EnsureCanEdit();

            Parent.Tasks.EnsureIsLoaded();

            // Editing is refused while the proposal's section B information is itself being
            // edited.
            EnsureStateCondition(!Parent.SectionBInfo.IsEditing());
        }

        /// <summary>
        /// The order matters here. Task-text info is updated first, then either HandleOnSave pushes
        /// its own update or the base save runs, and the relation map is notified last.
        /// </summary>
        protected override void OnSave(Transaction transaction)
        {
            var titleTable = dataBuffer.TitleTable;

            var originalTitleTable = editContext.OriginalDataBuffer?.TitleTable;

            // This requires both the old and the new table to be non-null. Setting or clearing a
            // table therefore skips the text-info step, although the relation-map step below still
            // runs.
            if (titleTable != null && originalTitleTable != null && titleTable != originalTitleTable)
            {
                Parent.SubEntityManager.SummaryFieldTextInfo.ProcessTitleTableChange(this, transaction);
            }

            if (!HandleOnSave(transaction))
            {
                base.OnSave(transaction);
            }

            if (HasRelations() && !IsNew() && titleTable != originalTitleTable)
            {
                Parent.SummaryFieldMap.OnTitleTableChanged(this, transaction);
            }
        }

        /// <summary>
        /// Returns true only when it has pushed its own update command, which then replaces the
        /// base save. It applies only to existing text fields.
        /// </summary>
        private bool HandleOnSave(Transaction transaction)
        {
            if (IsNew())
                return false;

            if (dataBuffer.DataType != SummaryFieldDataType.Text) // only applicable for text values
                return false;

            var titleTable = dataBuffer.TitleTable;

            var originalTitleTable = editContext.OriginalDataBuffer.TitleTable;

            var validate = dataBuffer.Validate;

            var curValidate = editContext.OriginalDataBuffer.Validate;

            // Work is needed only if the table changed or Validate went from false to true. For
            // example, if the table is unchanged and Validate went false to true, then (!validate
            // || curValidate) is false and processing continues.
            if (titleTable == originalTitleTable && (!validate || curValidate))
                return false;

            // Nothing to do if tasks are not loaded at all or no values are used
            if (ValueBuffer.Count == 0)
                return false;

            // undoBuffer keeps the original pair of every value replaced, so the values can be
            // restored on failure or undo. valueBuffer collects the records sent with the update.
            DequeBuffer<KeyValuePair<TaskDataBuffer, SummaryFieldValue>> undoBuffer = new DequeBuffer<KeyValuePair<TaskDataBuffer, SummaryFieldValue>>(0);

            DequeBuffer<DataRecord2<SummaryFieldData>> valueBuffer = new DequeBuffer<DataRecord2<SummaryFieldData>>(0);

            try
            {
                for (var i = 0; i < ValueBuffer.Count; i++)
                {
                    var pair = ValueBuffer.GetAt(i);

                    // Values of inactive tasks are left as they are.
                    if (!pair.Key.IsActive)
                        continue;

                    // If only Validate changed, values that are already titles stay untouched and
                    // only plain values are matched. If the table changed, title values are
                    // remapped by name as well.
                    if (pair.Value.Type != SummaryFieldValueType.Title || titleTable != originalTitleTable)
                    {
                        SummaryFieldValue target = pair.Value;

                        if (target.Type == SummaryFieldValueType.Title)
                        {
                            // The old title becomes its name text, so it can be looked up in the
                            // new table. If there is no new table, the value stays as that text.
                            target = target.Title.Name;
                        }

                        if (titleTable != null)
                        {
                            var title = titleTable.Elements.Find(target.Text);

                            // With validation on, a name missing from the table becomes a new
                            // title, carrying the value's text and description. If committing it
                            // fails, the edit is cancelled and the exception reaches the outer
                            // handler.
                            if (title == null && validate)
                            {
                                title = titleTable.Elements.AddNew();

                                try
                                {
                                    title.Name = target.Text;
                                    title.Description = target.Description;
                                    title.EndEdit();
                                }
                                catch
                                {
                                    title.CancelEdit();
                                    throw;
                                }
                            }

                            if (title != null)
                            {
                                target = title;
                            }
                        }

                        // Values that come out the same as before are neither changed nor sent.
                        if (target == pair.Value)
                            continue;

                        // SetValueAt rebinds the task's title reference. The original pair is
                        // recorded for undo, and the new value is recorded under the owning task's
                        // Id.
                        SetValueAt(i, target);

                        undoBuffer.Add(pair);

                        valueBuffer.Add(new SummaryFieldData(target).ToDataRecord2(((Task)(object)pair.Key.Owner).Id));
                    }
                }
            }
            catch
            {
                // Every value already replaced in this pass is put back, newest first, before the
                // exception propagates.
                RestoreValues(ref undoBuffer);

                throw;
            }

            // If no value changed, false is returned so that OnSave falls back to the base save.
            if (valueBuffer.Count == 0)
                return false;

            // The undo command takes over undoBuffer, so the in-memory values can later be
            // restored from the captured originals.
            transaction.Push(new UndoValuesCommand(this, undoBuffer), true);

            var dto = GetModifiedContent();

            // Master2 is the Values flag in DataFlags. It marks the content as carrying only the
            // changed value records collected above.
            dto.dataFlags[CoreDataFlags.Master2] = true;

            dto.Values = new DataContainer<DataRecord2<SummaryFieldData>>(valueBuffer);

            PushUpdateCommand(transaction, dto);

            OnSaveCommandPushed(transaction);

            return true;
        }

        /// <summary>
        /// The checks run in order and the first failing one throws. Nothing is deleted while the
        /// field has dependants, task values, task-text usage, a project mapping, or section B use.
        /// </summary>
        protected override void OnDelete(Transaction transaction)
        {
            if (HasRelated())
            {
                throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.SummaryFieldDefinition_UsedInCorrelations, dataBuffer.Name));
            }

            // Stored values block deletion only while the proposal has tasks.
            if (Parent.Tasks.CoreCount != 0 && ValueBuffer.Count != 0)
            {
                throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.SummaryFieldDefinition_Used, dataBuffer.Name));
            }

            if (UsedInTaskTexts())
            {
                throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.SummaryFieldDefinition_UsedTexts, dataBuffer.Name));
            }

            var projectItem = Parent.ParentProjectItem;

            if (projectItem != null)
            {
                var project = projectItem.Parent;

                // The owning project is opened for the scan and closed in finally, even when a
                // mapping is found and the exception is thrown.
                project.Open();

                try
                {
                    foreach (ProjectSummaryField item in project.SummaryFields.items)
                    {
                        if (item.ContainsMapping(projectItem, this))
                            throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.SummaryFieldDefinition_UsedInProject, dataBuffer.Name, project.Name));
                    }
                }
                finally
                {
                    project.Close();
                }
            }

            if (Parent.SectionBInfo.SummaryField == this)
            {
                throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.SummaryFieldDefinition_UsedAsSectionB, dataBuffer.Name));
            }

            // A field that has its own base field tells the relation map before the base deletion
            // runs.
            if (IsRelated())
            {
                Parent.SummaryFieldMap.OnDeleting(this, transaction);
            }

            base.OnDelete(transaction);
        }

        protected override void DisposeChildContent()
        {
            // The per-task values are cleared before the base disposal.
            ValueBuffer.TrimToZero();

            base.DisposeChildContent();
        }

        public SummaryFieldDataType DataType
        {
            get => General.SummaryFieldDefinitionCore.Properties.DataTypeProperty.GetDescriptor().GetValue(this);
            set => General.SummaryFieldDefinitionCore.Properties.DataTypeProperty.GetDescriptor().SetValue(this, value);
        }

        public TitleTable TitleTable
        {
            get => Properties.TitleTableProperty.GetDescriptor().GetValue(this);
            set => Properties.TitleTableProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// Reads the stored table directly, without the descriptor or an accessible scope.
        /// </summary>
        internal TitleTable TitleTableInternal => dataBuffer.TitleTable;

        public bool Validate
        {
            get => Properties.ValidateProperty.GetDescriptor().GetValue(this);
            set => Properties.ValidateProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// The getter opens an accessible scope around ValuesInternal.
        /// </summary>
        public ISummaryFieldValueList<ISummaryFieldValue> Values { get { using (OpenAccessibleScope()) { return ValuesInternal; } } }

        /// <summary>
        /// Text fields return the elements of the active title table, or null if there is none.
        /// List fields return the standard value list, and any other type returns null.
        /// </summary>
        internal ISummaryFieldValueList<ISummaryFieldValue> ValuesInternal
        {
            get
            {
                switch (dataBuffer.DataType)
                {
                    case SummaryFieldDataType.Text:
                        return GetActiveTitleTable()?.Elements;

                    case SummaryFieldDataType.List:
                        return ValueList;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// While an edit is open this returns the committed table from the original buffer, so a
        /// pending table change does not yet change the exposed values. Outside an edit it returns
        /// the current table.
        /// </summary>
        private TitleTable GetActiveTitleTable()
        {
            if (editContext is null)
                return dataBuffer.TitleTable;

            return editContext.OriginalDataBuffer?.TitleTable;
        }

        /// <summary>
        /// Delegates to the proposal's summary-field text info.
        /// </summary>
        internal bool UsedInTaskTexts()
        {
            return Parent.SubEntityManager.SummaryFieldTextInfo.IsUsed(this);
        }

        public bool SupportsRelations()
        {
            using (OpenAccessibleScope())
            {
                return SupportsRelationsInternal();
            }
        }

        internal bool SupportsRelationsInternal()
        {
            return dataBuffer.SupportsRelations();
        }

        public SummaryFieldDefinition BaseField
        {
            get { using (OpenAccessibleScope()) { return BaseFieldInternal; } }
        }

        /// <summary>
        /// Returns a reference to the stored field, so callers can read it or assign through it
        /// without going through a descriptor.
        /// </summary>
        internal ref SummaryFieldDefinition BaseFieldInternal => ref dataBuffer.BaseField;

        public RelatedFieldCollection RelatedFields => new RelatedFieldCollection(this);

        public bool HasRelations() => IsRelated() || HasRelated();

        /// <summary>
        /// This goes through the public BaseField getter and so opens an accessible scope.
        /// </summary>
        public bool IsRelated() => BaseField != null;

        public bool HasRelated()  => RelatedFields.Any();

        public bool IsRelatedTo(SummaryFieldDefinition other)
        {
            using (OpenAccessibleScope())
            {
                return IsRelatedToInternal(other);
            }
        }

        /// <summary>
        /// With a null argument, this answers whether the field has no base at all. Otherwise other
        /// must appear in this field's base chain. For example, if A is the base of B and B is the
        /// base of C, then C.IsRelatedTo(A) is true, because walking C gives B and then A.
        /// </summary>
        internal bool IsRelatedToInternal(SummaryFieldDefinition other)
        {
            if (other != null)
                return CanBeRelatedWith(other) && other.IsBaseOfCore(this);

            return BaseFieldInternal == null;
        }

        public bool IsBaseOf(SummaryFieldDefinition other)
        {
            using (OpenAccessibleScope())
            {
                return IsBaseOfInternal(other);
            }
        }

        internal bool IsBaseOfInternal(SummaryFieldDefinition other)
        {
            return other != null && CanBeRelatedWith(other) && IsBaseOfCore(other);
        }

        /// <summary>
        /// Relations count only between two different, accessible fields of the same parent
        /// collection.
        /// </summary>
        private bool CanBeRelatedWith(SummaryFieldDefinition other)
        {
            return other != this && other.IsAccessible() && other.parentCollection == parentCollection;
        }

        /// <summary>
        /// Follows other's BaseField links upward until null. It returns true as soon as this field
        /// is met.
        /// </summary>
        private bool IsBaseOfCore(SummaryFieldDefinition other)
        {
            for (var field = other.BaseFieldInternal; field != null; field = field.BaseFieldInternal)
            {
                if (field == this)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The relation map is notified only when there is no title table, or when the table is the
        /// committed one. The section B info is notified whenever this is its field.
        /// </summary>
        internal void OnValueDeleting(ISummaryFieldValue item, Transaction transaction)
        {
            if (!HasTitleTable() || IsTitleTableApplied())
            {
                if (HasRelations())
                {
                    Parent.SummaryFieldMap.OnValueDeleting(this, item, transaction);
                }
            }

            if (Parent.SectionBInfo.SummaryField == this)
            {
                Parent.SectionBInfo.OnValueDeleting(item, transaction);
            }
        }

        /// <summary>
        /// Notifications are suppressed while a pending title table has not been applied. The
        /// relation map hears only about adds, removes and resets, while the text info, if it
        /// exists, hears about every reason.
        /// </summary>
        internal void OnValuesChanged(CoreCollectionChangeReason reason, ISummaryFieldValue item)
        {
            if (HasTitleTable() && !IsTitleTableApplied())
                return;
            
            if (reason.IsItemAdded() || reason.IsItemRemoved() || reason.IsReset())
            {
                if (HasRelations())
                {
                    Parent.SummaryFieldMap.OnValuesChanged(this, reason, item);
                }
            }

            Parent.SubEntityManager.summaryFieldTextInfo?.OnValuesChanged(this, reason, item);
        }

        private bool HasTitleTable()
        {
            return dataBuffer.TitleTable != null;
        }

        /// <summary>
        /// A new field never counts as applied. An existing one does when no edit is open, or when
        /// the edited table is the original one.
        /// </summary>
        private bool IsTitleTableApplied()
        {
            return !IsNew() && (editContext == null || dataBuffer.TitleTable == editContext.OriginalDataBuffer.TitleTable);
        }

        /// <summary>
        /// Section B needs a required field of list type.
        /// </summary>
        public bool IsValidForSectionB => Required && DataType == SummaryFieldDataType.List;

        /// <summary>
        /// Task texts need list values or validated titles. For a text field that means a title
        /// table is set and Validate is true.
        /// </summary>
        public bool IsValidForSummaryFieldText
        {
            get
            {
                return DataType == SummaryFieldDataType.List
                    || (DataType == SummaryFieldDataType.Text && TitleTable != null && Validate);
            }
        }

        /// <summary>
        /// Returns null when the task has no entry, which differs from an entry holding
        /// SummaryFieldValue.Empty.
        /// </summary>
        internal SummaryFieldValue? GetValue(TaskDataBuffer owner)
        {
            return ValueBuffer.TryGetValue(owner, out var value) ? value : default(SummaryFieldValue?);
        }

        internal ISummaryFieldValue GetListValue(Task target)
        {
            return GetListValue(target.DataBuffer);
        }

        /// <summary>
        /// Returns the stored value's ListValue, or null when the task has no entry.
        /// </summary>
        internal ISummaryFieldValue GetListValue(TaskDataBuffer owner)
        {
            return ValueBuffer.TryGetValue(owner, out var value) ? value.ListValue : null;
        }

        /// <summary>
        /// Does nothing when the new value equals the current one. In particular, clearing a task
        /// without an entry never reaches RemoveAt, because a null current value equals a null new
        /// value.
        /// </summary>
        internal void SetValue(TaskDataBuffer owner, SummaryFieldValue? value)
        {
            var index = ValueBuffer.IndexOfKey(owner);

            // find out if we have currently set any value
            var currentValue = index < 0 ? (SummaryFieldValue?)null : ValueBuffer.GetAt(index).Value;

            // only act if we have actual change
            if (currentValue != value)
            {
                // for op-sandwiching bind the old Title first
                var title = currentValue.HasValue ? currentValue.Value.Title : null;

                // bind newly selected value depending on type
                owner.SetReferenceField(ref title, value.HasValue ? value.Value.Title : null);

                // Actually store the value or remove it, in case we set it to null
                if (value.HasValue == false)
                {
                    // This is reached only with a valid index, since a null value with no entry
                    // was filtered out above.
                    ValueBuffer.RemoveAt(index);
                }
                else
                {
                    // or update value specifically
                    if (index >= 0)
                    {
                        ValueBuffer.SetValueAt(index, value.Value);
                    }
                    else
                    {
                        ValueBuffer.Add(owner, value.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Rebinds the title reference like SetValue does, but by slot and without removal. The
        /// slot must be an existing index.
        /// </summary>
        private void SetValueAt(int slot, SummaryFieldValue value)
        {
            var pair = ValueBuffer.GetAt(slot);

            var title = pair.Value.Title;

            pair.Key.SetReferenceField(ref title, value.Title);

            ValueBuffer.SetValueAt(slot, value);
        }

        /// <summary>
        /// Applies value records from a data container to the loaded tasks. It returns at once if
        /// tasks were never loaded, and records whose task cannot be found are skipped.
        /// </summary>
        internal void UpdateValues(SummaryFieldDefinitionData source)
        {
            var tasks = Parent.tasks;

            if (tasks == null)
                return;

            var titles = dataBuffer.TitleTable;

            foreach (var record in source.Values)
            {
                var task = tasks.FindInternal(record.ParentId);

                if (task == null)
                    continue;

                SummaryFieldValue value;

                // Title and standard-value records are resolved by id in the current title table
                // or value list, and the other kinds are converted from the raw value. Unknown
                // kinds become SummaryFieldValue.Empty.
                switch (record.Data.Type)
                {
                    case SummaryFieldValueType.Title: value = titles.Elements.Resolve(record.Data.TitleId.Value); break;

                    case SummaryFieldValueType.StandardValue: value = ValueList.Resolve(record.Data.ValueId.Value); break;

                    case SummaryFieldValueType.Text: value = (string)record.Data.Value; break;

                    case SummaryFieldValueType.Number: value = (double)record.Data.Value; break;

                    case SummaryFieldValueType.Date: value = (TimeFrame)record.Data.Value; break;

                    default: value = SummaryFieldValue.Empty; break;
                }

                SetValue(task.DataBuffer, value);
            }
        }

        /// <summary>
        /// Pops the newest change first, so that repeated changes unwind in reverse order. Pairs
        /// whose task no longer has an entry are skipped. The buffer is emptied, so a second call
        /// does nothing.
        /// </summary>
        private void RestoreValues(ref DequeBuffer<KeyValuePair<TaskDataBuffer, SummaryFieldValue>> undoBuffer)
        {
            while (undoBuffer.TryRemoveFromBack(out var pair))
            {
                var index = ValueBuffer.IndexOfKey(pair.Key);

                if (index >= 0)
                {
                    SetValueAt(index, pair.Value);
                }
            }
        }

        /// <summary>
        /// Yields the active text values that the given table setting would leave unmatched, for
        /// use in length checks. The body runs lazily, so tasks are only loaded once enumeration
        /// starts.
        /// </summary>
        internal IEnumerable<string> GetTextValues(TitleTable titleTable, bool validate)
        {
            if (!IsNew())
            {
                // New fields yield nothing. Validated tables also yield nothing, since missing
                // names are then created as titles on save.
                if (titleTable != null && validate)
                    yield break;

                Parent.Tasks.EnsureIsLoaded();

                bool titleTableChanged = titleTable != editContext.OriginalDataBuffer.TitleTable;

                bool titleTableOpened = false;

                try
                {
                    foreach (KeyValuePair<TaskDataBuffer, SummaryFieldValue> pair in ValueBuffer)
                    {
                        if (!pair.Key.IsActive)
                            continue;

                        Title title = pair.Value.Title;

                        // Title values are yielded, by name, only when the table changes.
                        if (title != null && !titleTableChanged)
                            continue;

                        string value = title != null ? title.Name : pair.Value.Text;

                        if (value == null)
                            continue;

                        if (titleTable != null)
                        {
                            // The new table is opened at most once, only when it differs from the
                            // original, and closed in finally when enumeration ends or is
                            // abandoned.
                            if (titleTableChanged && !titleTableOpened)
                            {
                                titleTable.Open();

                                titleTableOpened = true;
                            }

                            if (titleTable.Elements.Find(value) != null)
                                continue;
                        }

                        yield return value;
                    }
                }
                finally
                {
                    if (titleTableOpened)
                    {
                        titleTable.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The only library reference this entity holds is its title table.
        /// </summary>
        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            resolver.Resolve(dataBuffer.TitleTable);
        }

        /// <inheritdoc />
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public new SummaryFieldStandardValueList ValueList => EntityManager.StandardValue.ResolveCollection(this);

        /// <inheritdoc />
        protected override ISummaryFieldStandardValueList<ISummaryFieldStandardValue> GetValueList() => ValueList;

        /// <summary>
        /// Names the modification flags used by this entity. Values is Master2, set by
        /// HandleOnSave, and BaseField is Master3, set by UpdateModificationFlags. All combines
        /// these with Master and Master1.
        /// </summary>
        internal new sealed class DataFlags : Core.EntityModels.SummaryFieldDefinition<Proposal, SummaryFieldDefinitionCollection, SummaryFieldDefinition, SummaryFieldDefinitionData, SummaryFieldDefinitionDataBuffer>.BMObject.DataFlags
        {
            public const CoreDataFlags Values = CoreDataFlags.Master2;

            public const CoreDataFlags BaseField = CoreDataFlags.Master3;

            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Master1 | Values | BaseField;
        }

        /// <summary>
        /// Maps the DataType, TitleTable and Validate property ids to their shared descriptors and
        /// leaves every other id to the base.
        /// </summary>
        public new sealed class Descriptor : Core.EntityModels.SummaryFieldDefinition<Proposal, SummaryFieldDefinitionCollection, SummaryFieldDefinition, SummaryFieldDefinitionData, SummaryFieldDefinitionDataBuffer>.BMObject.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.DataType)
                    return General.SummaryFieldDefinitionCore.Properties.DataTypeProperty.GetDescriptor();

                if (propertyId == PropertyIds.TitleTable)
                    return Properties.TitleTableProperty.GetDescriptor();

                if (propertyId == PropertyIds.Validate)
                    return Properties.ValidateProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new abstract class Properties : Core.EntityModels.SummaryFieldDefinition<Proposal, SummaryFieldDefinitionCollection, SummaryFieldDefinition, SummaryFieldDefinitionData, SummaryFieldDefinitionDataBuffer>.BMObject.Properties
        {
            public sealed class TitleTableProperty : BOReferencePropertyDescriptor<SummaryFieldDefinition, TitleTable>
            {
                private TitleTableProperty()
                    : base(PropertyIds.TitleTable)
                { }

                public static TitleTableProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private static readonly TitleTableProperty sharedDescriptor = new TitleTableProperty();

                /// <summary>
                /// At context level the property is dynamically undefined. For each component it is
                /// undefined unless the field's data type is Text.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(SummaryFieldDefinition component)
                {
                    return component.dataBuffer.DataType != SummaryFieldDataType.Text;
                }

                protected override BOPropertyValue<TitleTable> CoreGetValue(SummaryFieldDefinition component)
                {
                    return component.dataBuffer.TitleTable;
                }

                /// <summary>
                /// Clearing the table is refused while the field has relations or is used in task
                /// texts. For existing fields, every text value that the new table would leave
                /// unmatched must fit within MaxLength.
                /// </summary>
                protected override void EnsureValidValue(SummaryFieldDefinition component, BOPropertyValue<TitleTable> value)
                {
                    base.EnsureValidValue(component, value);

                    if (value.Value == null)
                    {
                        if (component.HasRelations())
                        {
                            throw BOPropertyExceptions.InvalidValue(component, this, value, BOPropertyExceptionMessage.InvalidValue_CannotRemoveCorrelatedSummaryFieldTitleTable);
                        }

                        if (component.UsedInTaskTexts())
                        {
                            throw BOPropertyExceptions.InvalidValue(component, this, value, BOPropertyExceptionMessage.InvalidValue_CannotRemoveSummaryFieldTitleTableTaskText);
                        }
                    }

                    if (component.IsNew())
                        return;

                    foreach (var text in component.GetTextValues(value.Value, component.dataBuffer.Validate))
                    {
                        if (text.Length > component.dataBuffer.MaxLength)
                        {
                            throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.SummaryFieldDefinition_MaxLengthExceeded);
                        }
                    }
                }

                /// <summary>
                /// A new table also sets the field's sort type. Clearing the table also turns
                /// Validate off.
                /// </summary>
                protected override void CoreSetValue(SummaryFieldDefinition component, BOPropertyValue<TitleTable> value)
                {
                    component.dataBuffer.TitleTable = value.Value;

                    if (component.dataBuffer.TitleTable != null)
                    {
                        component.dataBuffer.SortType = component.dataBuffer.TitleTable.SortType;
                    }
                    else
                    {
                        component.dataBuffer.Validate = false;
                    }
                }
            }

            /// <summary>
            /// Describes the <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition.Validate"/> property
            /// </summary>
            public sealed class ValidateProperty : BOBooleanPropertyDescriptor<SummaryFieldDefinition>
            {
                private ValidateProperty()
                    : base(PropertyIds.Validate)
                { }

                /// <summary>
                /// Gets the shared descriptor of the <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition.Validate"/> property
                /// </summary>
                public static ValidateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                // Property descriptor behaviors are stateless hence sharable
                private static readonly ValidateProperty sharedDescriptor = new ValidateProperty();

                /// <inheritdoc />
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <inheritdoc />
                protected override bool CoreIsUndefined(SummaryFieldDefinition component)
                {
                    // Validate is meaningful only while a title table is set.
                    return component.dataBuffer.TitleTable == null;
                }

                /// <inheritdoc />
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// Gets the value indicating whether the <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition.Validate"/> property of the specified
                /// <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition"/> instance is read-only at the current time.
                /// </summary>
                /// <param name="component">The <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition"/> instance for which to query whether the property is read-only</param>
                /// <returns>Whether the property of the specified <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition"/> instance is read-only at the current time</returns>
                protected override bool CoreIsReadOnly(SummaryFieldDefinition component)
                {
                    // Validate cannot be changed while the field has a base or has dependants.
                    return component.HasRelations();
                }

                /// <summary>
                /// Gets the current value of the <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition.Validate"/> property of the
                /// specified <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition"/> instance
                /// </summary>
                /// <param name="component">The <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition"/> instance for which to get the value of this property</param>
                /// <returns>The current value of the property</returns>
                protected override BOPropertyValue<bool> CoreGetValue(SummaryFieldDefinition component)
                {
                    return component.dataBuffer.Validate;
                }

                /// <inheritdoc />
                protected override void EnsureValidValue(SummaryFieldDefinition component, BOPropertyValue<bool> value)
                {
                    // For existing fields, clearing Validate is refused while task texts use the
                    // field. The length check uses the current table with the proposed Validate
                    // value, so turning it on with a table checks nothing.
                    base.EnsureValidValue(component, value);

                    if (component.IsNew())
                        return;

                    if (!value.Value && component.UsedInTaskTexts())
                    {
                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.InvalidValue_CannotClearSummaryFieldValidateTaskText);
                    }

                    foreach (var text in component.GetTextValues(component.dataBuffer.TitleTable, value.Value))
                    {
                        if (text.Length > component.dataBuffer.MaxLength)
                        {
                            throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.SummaryFieldDefinition_MaxLengthExceeded);
                        }
                    }
                }

                /// <summary>
                /// Sets the current value of the <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition.Validate"/> property of the specified
                /// <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition"/> instance
                /// </summary>
                /// <param name="component">The <see cref="VALNOTEC.ProPricer.Model.SummaryFieldDefinition"/> instance for which to set the property</param>
                /// <param name="value">The new value of the property</param>
                protected override void CoreSetValue(SummaryFieldDefinition component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.Validate = value.Value;
                }
            }
        }

        /// <summary>
        /// A lightweight view that rescans the parent collection on every call under an accessible
        /// scope. It lists only fields whose direct base is this one, not dependants further down
        /// the chain, and it is empty when the data buffer does not support relations.
        /// </summary>
        public struct RelatedFieldCollection : IEnumerable<SummaryFieldDefinition>
        {
            private readonly SummaryFieldDefinition field;

            internal RelatedFieldCollection(SummaryFieldDefinition field)
            {
                this.field = field;
            }

            public SummaryFieldDefinition Field => field;

            public int Count
            {
                get
                {
                    using (this.field.OpenAccessibleScope())
                    {
                        if (!this.field.dataBuffer.SupportsRelations())
                            return 0;

                        int count = 0;

                        foreach (SummaryFieldDefinition item in this.field.parentCollection.items)
                        {
                            if (item.dataBuffer.BaseField == this.field)
                                count++;
                        }
                        return count;
                    }
                }
            }

            public bool Any()
            {
                using (field.OpenAccessibleScope())
                {
                    if (!field.dataBuffer.SupportsRelations())
                        return false;

                    foreach (SummaryFieldDefinition item in field.parentCollection.items)
                    {
                        if (item.dataBuffer.BaseField == field)
                            return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// The accessible scope stays open until enumeration finishes or the enumerator is
            /// disposed.
            /// </summary>
            public IEnumerator<SummaryFieldDefinition> GetEnumerator()
            {
                using (field.OpenAccessibleScope())
                {
                    if (!field.dataBuffer.SupportsRelations())
                        yield break;

                    foreach (SummaryFieldDefinition item in field.parentCollection.items)
                    {
                        if (item.dataBuffer.BaseField == field)
                            yield return item;
                    }
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((IEnumerable<SummaryFieldDefinition>)this).GetEnumerator();
        }

        /// <summary>
        /// Restores the task values that HandleOnSave replaced, using the originals it captured. It
        /// does nothing once the target is disposed.
        /// </summary>
        private sealed class UndoValuesCommand : UndoCommand<SummaryFieldDefinition>
        {
            private DequeBuffer<KeyValuePair<TaskDataBuffer, SummaryFieldValue>> undoBuffer;

            public UndoValuesCommand(SummaryFieldDefinition target, DequeBuffer<KeyValuePair<TaskDataBuffer, SummaryFieldValue>> undoBuffer)
                : base(target)
            {
                this.undoBuffer = undoBuffer;
            }

            public override void Execute()
            {
                if (!target.IsDisposed())
                {
                    // RestoreValues empties the buffer through the ref argument, so executing the
                    // command again does not restore anything a second time.
                    target.RestoreValues(ref undoBuffer);
                }
            }
        }
    }
}
