/*
 * Keeps one text element for each value in a list and keeps the elements in step with that list
 * and with the proposal's tasks. The list is the parent's summary field values or, when there is
 * no field, the tasks themselves. Elements are indexed by the identity of their value, so lookups
 * by value, by string or by task all end in FindInternal. Update rebuilds or reconciles the items
 * whenever the parent's field or value list changes. The change callbacks then add, remove or
 * notify elements and move tasks between the elements' associatedTasks lists. A selected
 * TitleCollection is pinned while in use and unpinned when it is replaced or the collection is
 * disposed.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using System.Linq;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class SummaryFieldTextElementCollection : BusinessEntity<SummaryFieldTextInfo,
                                                                           SummaryFieldTextElementCollection,
                                                                           SummaryFieldTextElement,
                                                                           SummaryFieldTextElementData,
                                                                           SummaryFieldTextElementDataBuffer,
                                                                           BOEditContext<SummaryFieldTextElementDataBuffer>>.BMCollection
    {
        #region Value indexing

        /// <summary>
        /// Index from a value to its element, filled and emptied only through the CoreAddItem and
        /// CoreRemoveItem overrides below, so it holds exactly the stored items.
        /// </summary>
        internal BOKeyIndex<ISummaryFieldValue, SummaryFieldTextElement> valueIndex;
        static class ValueIndexController
        {
            /// <summary>
            /// Stateless controller shared by every collection; each element keeps its own index
            /// handle so removal can find its entry directly.
            /// </summary>
            public static readonly IBOKeyIndexController<ISummaryFieldValue, SummaryFieldTextElement> Instance = new ValueIndexControllerObject();
            sealed class ValueIndexControllerObject : IBOKeyIndexController<ISummaryFieldValue, SummaryFieldTextElement>
            {
                public BOKeyIndex<ISummaryFieldValue, SummaryFieldTextElement>.Handle GetHandle(SummaryFieldTextElement item)
                {
                    return item.valueIndexHandle;
                }
                public void SetHandle(SummaryFieldTextElement item, BOKeyIndex<ISummaryFieldValue, SummaryFieldTextElement>.Handle value)
                {
                    item.valueIndexHandle = value;
                }
                public ISummaryFieldValue GetKey(SummaryFieldTextElement item)
                {
                    // An element without a data buffer has a null key.
                    return item.DataBuffer?.Value;
                }
                public int GetHashCode(ISummaryFieldValue key)
                {
                    // A null key hashes to 0.
                    return key == null ? 0 : key.GetHashCode();
                }
                public bool Equals(ISummaryFieldValue x, ISummaryFieldValue y)
                {
                    // Keys match by reference only, so two distinct value objects with equal
                    // content are different keys; a lookup needs the exact instance from the
                    // current value list.
                    return ReferenceEquals(x, y);
                }
            }
        }

        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            // The index is created with the base storage, and the clear and dispose overrides
            // below keep it in the same state.
            valueIndex = new BOKeyIndex<ISummaryFieldValue, SummaryFieldTextElement>(ValueIndexController.Instance);
        }
        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();
            valueIndex.Clear();
        }
        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();
            valueIndex.TrimToZero();
        }
        protected override void CoreAddItem(SummaryFieldTextElement item)
        {
            // Base storage is updated first, then the index, so the two hold the same items.
            base.CoreAddItem(item);
            valueIndex.Add(item);
        }
        protected override void CoreRemoveItem(SummaryFieldTextElement item)
        {
            base.CoreRemoveItem(item);
            valueIndex.Remove(item);
        }

        public SummaryFieldTextElement Find(ISummaryFieldValue value)
        {
            using (OpenAccessibleScope())
            {
                return FindInternal(value);
            }
        }
        internal SummaryFieldTextElement FindInternal(ISummaryFieldValue value)
        {
            if (value != null)
            {
                // While editing, element keys may have changed without the index knowing, so the
                // indexes are refreshed before the lookup.
                if (IsEditing())
                    EditManager.UpdateIndexes(this);

                // Returns the first match; a null value or a value with no element gives null.
                foreach (var element in valueIndex.FindAll(value))
                    return element;
            }
            return null;
        }

        #endregion
        #region Core

        // Implementation
        private SummaryFieldDefinition @field;
        private ISummaryFieldValueList<ISummaryFieldValue> values;

        // Constructors
        private SummaryFieldTextElementCollection()
        {
        }

        // Properties
        internal new SummaryFieldTextElementManager Manager => (SummaryFieldTextElementManager)base.Manager;

        // Methods
        protected override bool IsAddableCore()
        {
            // Items come only from the value list, never from a caller adding them.
            return false;
        }
        protected override PermissionSet GetPermissionsCore()
        {
            return SecurityManager.GetPermissions(Type.GetSecurityTarget(), GetSecurityContext());
        }
        protected override void OnInitialize()
        {
            // Items are built before base initialization runs.
            Update();
            base.OnInitialize();
        }
        protected override void OnDispose()
        {
            // Passing null unpins a selected TitleCollection and drops the reference.
            SelectValues(null);
            base.OnDispose();
        }
        internal override SummaryFieldTextElement LoadItem(DataRecord<SummaryFieldTextElementData> content)
        {
            // The record's key depends on the current shape: a field with a title table uses
            // TitleId, a field without one uses ValueId, and no field uses TaskId. The id is
            // mapped to the value in the current list, and the element that Update already created
            // for it is loaded; no new element is made here.
            EntityId id = (field != null) ? ((field.TitleTableInternal != null) ? content.Data.TitleId.Value : content.Data.ValueId.Value) : content.Data.TaskId.Value;
            var value = values.Find(id);
            var element = FindInternal(value);
            element.Load(content);
            return element;
        }

        #endregion
        #region Utilities

        public Proposal ParentProposal => Parent.Parent;
        public TaskTextCategory Type => Parent.Type;
        /// <summary>
        /// The field this collection is currently built for; it differs from ActualField between a
        /// parent change and the next Update.
        /// </summary>
        internal SummaryFieldDefinition Field => field;
        internal SummaryFieldDefinition ActualField => Parent.FieldInternal;
        internal TaskCollection Tasks => ParentProposal.Tasks;

        // Element APIs

        public SummaryFieldTextElement Find(string value)
        {
            using (OpenAccessibleScope())
            {
                return FindInternal(value);
            }
        }
        internal SummaryFieldTextElement FindInternal(string value)
        {
            // The string is first mapped to a value object from the current list, because the
            // index matches by reference.
            return FindInternal(this.values.Find(value));
        }

        // Associated APIs

        private SummaryFieldTextElement GetAssociation(Task task)
        {
            // With no field the tasks are the values, so a task is its own key; otherwise the
            // field gives the list value the task currently points to.
            return FindInternal((field == null) ? (ISummaryFieldValue)task : field.GetListValue(task));
        }
        private ref SummaryFieldTextElement GetAssociated(Task task)
        {
            // Returns the slot where the task records its element for this category, which can
            // still name the old element after the task's value has changed.
            return ref task.GetAssociatedTextElementRef(Type);
        }

        // Callbacks

        internal bool AnyHasContent()
        {
            // False when the collection is empty.
            return items.Any(e => e.HasContent);
        }
        internal void OnParentChanged()
        {
            // Listeners are reset, and tasks are refreshed if they exist, only when Update
            // actually changed the field or list.
            if (Update())
            {
                RaiseReset();
                ParentProposal.tasks?.RaiseRefresh();
            }
        }
        internal void OnValuesChanged(CoreCollectionChangeReason reason, ISummaryFieldValue value)
        {
            if (reason.IsItemAdded())
            {
                AddItem(value);
            }
            else if (reason.IsItemRemoved())
            {
                RemoveItem(value);
            }
            else if (reason.IsItemChanged())
            {
                // A change to a value with no element is ignored.
                FindInternal(value)?.OnValueChanged();
            }
            else
            {
                // Any other reason, such as a full reset, notifies every element.
                foreach (var element in items)
                    element.OnValueChanged();
            }
        }
        internal void OnTasksChanged(CoreCollectionChangeReason reason, Task task)
        {
            if (reason.IsItemAdded())
            {
                OnTaskAdded(task);
            }
            else if (reason.IsItemRemoved())
            {
                OnTaskRemoved(task);
            }
            else if (reason.IsItemChanged())
            {
                OnTaskChanged(task);
            }
            else
            {
                // Any other reason rechecks every task against its stored and computed element.
                foreach (var t in Tasks.items)
                    OnTaskChanged(t);
            }
        }
        private void OnTaskAdded(Task task)
        {
            GetAssociation(task)?.associatedTasks.OnItemAdded(task);
        }
        private void OnTaskRemoved(Task task)
        {
            // Uses the stored element, since the element computed from the task's current value
            // may no longer be the one holding it.
            GetAssociated(task)?.associatedTasks.OnItemRemoved(task);
        }
        private void OnTaskChanged(Task task)
        {
            var association = GetAssociated(task);
            var newAssociation = GetAssociation(task);

            // Example: a task whose field value moves from A to B is removed from A's
            // associatedTasks and added to B's; if both sides resolve to the same element, it gets
            // only a change notice.
            if (ReferenceEquals(association, newAssociation))
            {
                newAssociation?.associatedTasks.OnItemChanged(task);
            }
            else
            {
                association?.associatedTasks.OnItemRemoved(task);
                newAssociation?.associatedTasks.OnItemAdded(task);
            }
        }
        internal void OnValueVisibleStateChanged(ISummaryFieldValue value)
        {
            var element = FindInternal(value);
            if (element != null)
            {
                UpdateVisibleState(element);
            }
        }
        internal void OnTaskVisibleStateChanged(Task task)
        {
            GetAssociated(task)?.associatedTasks.OnItemVisibleStateChanged(task);
        }
        internal void ProcessFieldTitleTableChange(Transaction transaction)
        {
            // Requires a field with a title table.
            var titleTableCollection = this.@field.TitleTableInternal.Elements;
            var elementUpdate = new Modification.SummaryFieldTextElementUpdate();
            var dataSet = elementUpdate.dataSet;

            // Must match title names
            foreach (var oldElement in items)
            {
                // New elements have no stored record to rewrite.
                if (oldElement.IsNew())
                    continue;

                // Old titles are matched to the new table by name.
                var oldValue = (Title)oldElement.Value;
                var newValue = titleTableCollection.Find(oldValue.Name);

                // A title missing from the new table is recreated with the old name and
                // description; if that fails, the edit is cancelled and the exception is rethrown.
                if (newValue == null)
                {
                    newValue = titleTableCollection.AddNew();
                    try
                    {
                        newValue.Name = oldValue.Name;
                        newValue.Description = oldValue.Description;
                        newValue.EndEdit();
                    }
                    catch
                    {
                        newValue.CancelEdit();
                        throw;
                    }
                }
                // One master record per stored element, keyed by the element's id, points it at
                // the title from the new table.
                dataSet.Add(new SummaryFieldTextElementData { DataFlags = CoreDataFlags.Master, TitleId = newValue.Id }.ToDataRecord(oldElement.Id));
            }

            // Change existing elements
            if (dataSet.Count > 0)
                transaction.Push(elementUpdate, this.ComponentContext);
        }

        #endregion
        #region Update

        /// <summary>
        /// Returns true when the field or value list changed and the items were rebuilt or
        /// reconciled.
        /// </summary>
        private bool Update()
        {
            var newField = ActualField;
            var newValues = newField != null ? newField.ValuesInternal : (ISummaryFieldValueList<ISummaryFieldValue>)Tasks;

            // If list unchanged, bail
            if (ReferenceEquals(@field, newField) && ReferenceEquals(values, newValues))
                return false;

            // The Refreshing flag covers the whole rebuild and is cleared in finally, whether it
            // succeeds or not.
            SetStateFlags(StateFlags.Refreshing, true);
            try
            {
                // Existing elements are kept only when the field is the same and one
                // TitleCollection is swapped for another; any other change unloads everything and
                // starts again.
                bool preserve = ReferenceEquals(@field, newField) && values is TitleCollection && newValues is TitleCollection;
                if (!preserve)
                    Unload();

                // Remove invalid items
                else
                {
                    // Walks backwards so that removing an item does not shift items not yet
                    // visited. A stored element whose value has a match in the new list is
                    // re-pointed; new or unmatched elements are removed, detached and disposed.
                    for (int i = items.Count - 1; i >= 0; i--)
                    {
                        var element = items[i];

                        if (!element.IsNew())
                        {
                            var value = element.ValueInternal;
                            var newValue = newValues.Find(value.Value);

                            if (newValue != null)
                            {
                                element.UpdateValue(newValue);
                                continue;
                            }
                        }

                        CoreRemoveItem(element);
                        CoreDetachItem(element);
                        element.Dispose();
                    }
                }

                // Add missing items
                CoreEnsureMinItemStorageCapacity(((ICoreEnumerable<ISummaryFieldValue>)newValues).CoreCount);

                // Adds an element for each value that lacks one; without preserve, that is every
                // value.
                for (int index = 0; index < ((ICoreEnumerable<ISummaryFieldValue>)newValues).CoreCount; index++)
                {
                    var value = ((ICoreEnumerable<ISummaryFieldValue>)newValues).CoreGetAt(index);

                    if (preserve)
                    {
                        var element = FindInternal(value);
                        if (element != null)
                            continue;
                    }

                    AddItem(value);
                }

                // The field and list are set only after the items are built.
                @field = newField;
                SelectValues(newValues);

                //
                // Attach association
                //
                if (newField != null)
                {
                    // Tasks whose value maps to a new element are added to that element's
                    // associatedTasks here.
                    foreach (var task in Tasks.items)
                    {
                        var association = GetAssociation(task);
                        if (association?.IsNew() == true)
                            association.associatedTasks.AddItem(task);
                    }
                }
                return true;
            }
            catch
            {
                // On failure the collection is emptied, marked not loaded and cleared of its field
                // and list, and the exception is rethrown.
                Unload();
                SetStateFlags(StateFlags.Loaded, false);
                SelectValues(null);
                @field = null;
                throw;
            }
            finally
            {
                SetStateFlags(StateFlags.Refreshing, false);
            }
        }
        private void Unload()
        {
            // Each element is detached and disposed, then the storage and the value index are
            // cleared together.
            foreach (var element in items)
            {
                CoreDetachItem(element);
                element.Dispose();
            }
            CoreClearItemStorage();
        }
        private void SelectValues(ISummaryFieldValueList<ISummaryFieldValue> values)
        {
            // The same list leaves the pins unchanged instead of unpinning and pinning the same
            // collection.
            if (ReferenceEquals(this.values, values))
                return;

            if (this.values is TitleCollection oldVersionedStringTable)
                oldVersionedStringTable.Unpin();

            this.values = values;

            if (values is TitleCollection newVersionedStringTable)
                newVersionedStringTable.Pin();
        }

        // Element APIs

        private SummaryFieldTextElement AddItem(ISummaryFieldValue value)
        {
            var element = CreateItem();
            // Initialize runs before base.AddItem, which reaches CoreAddItem, where the index
            // reads the key from the element's data buffer.
            element.Initialize(value);
            base.AddItem(element);
            return element;
        }
        private SummaryFieldTextElement RemoveItem(ISummaryFieldValue value)
        {
            // Returns null when no element holds the value; otherwise the element is disposed and
            // returned.
            var element = FindInternal(value);
            element?.Dispose();
            return element;
        }

        #endregion
    }
}
