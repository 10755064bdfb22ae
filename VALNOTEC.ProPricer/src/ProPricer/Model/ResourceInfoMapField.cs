/*
 * Models one entry of a resource info map: either the Resource entry, which has no field
 * definition, or an entry bound to a resource field definition, along with its value list. Entries
 * can form a tree through BaseField and RelatedFields. An entry with any relation is registered in
 * a related-field collection, which is its base field's if it has one and otherwise the map's, and
 * it holds a non-null id that is indexed in the owning collection. SetBaseField,
 * OnRelatedFieldsChanged and UpdateId keep that registration and the id in step. Delete either
 * disposes the entry at once or, under a transaction, hides it and pushes an undo command that
 * restores it.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a resource info map field.
    /// </summary>
    public sealed class ResourceInfoMapField : CoreObject
    {
        /// <summary>
        /// Pushed by Delete when a transaction is given. Executing it restores the deleted field,
        /// and disposing the command disposes the field as well.
        /// </summary>
        private sealed class UndoDeleteCommand : UndoCommand<ResourceInfoMapField>
        {
            public UndoDeleteCommand(ResourceInfoMapField target)
                : base(target)
            {
            }

            public override void Execute()
            {
                target.UndoDelete();
            }

            public override void Dispose()
            {
                target.Dispose();
            }
        }

        private EntityId id;

        /// <summary>
        /// Field stays null for the Resource entry. ParentCollection must be assigned before
        /// RelatedFields is built, because Parent reads ParentCollection.Parent.
        /// </summary>
        internal ResourceInfoMapField(ResourceInfoMapFieldCollection parentCollection, ResourceInfoMapFieldType type, IResourceFieldDefinition field = null)
        {
            ParentCollection = parentCollection;
            Type = type;
            Field = field;

            RelatedFields = new ResourceInfoMapRelatedFieldCollection(Parent, this);
            Values = new ResourceInfoMapFieldValueList(this);

            SetStateFlags(StateFlags.Initialized | StateFlags.Loaded);
        }

        protected override void OnDispose()
        {
            // Unregisters from the base field's or map's related collection before its own
            // children are disposed.
            ParentRelatedFields?.Remove(this);
            RelatedFields?.Dispose();
            Values?.Dispose();
            base.OnDispose();
        }

        public ResourceInfoMapFieldCollection ParentCollection { get; }

        public ResourceInfoMap Parent => ParentCollection.Parent;

        protected override string GetComponentDescription()
        {
            return BODescription.ResourceInfoMapField;
        }

        protected override CoreCollection GetParentCollection()
        {
            return ParentCollection;
        }

        protected override CoreObject GetParentObject()
        {
            return Parent;
        }

        internal EntityId Id => id;

        /// <summary>
        /// EntityId.Null means the field has no id. UpdateId gives a field an id only while it has
        /// relations.
        /// </summary>
        internal bool HasId => id != EntityId.Null;

        public ResourceInfoMapFieldType Type { get; }

        public IResourceFieldDefinition Field { get; }

        public bool IsResource()
        {
            return Type == ResourceInfoMapFieldType.Resource;
        }

        public bool IsResourceField()
        {
            return Field is ResourceFieldDefinition;
        }

        public bool IsResourceAssignmentField()
        {
            return Field is PrpResourceFieldDefinition;
        }

        public string Name
        {
            get
            {
                // Field entries read the name from their definition. The Resource entry has no
                // definition and uses the resource description.
                if (!IsResource())
                {
                    return Field.Name;
                }
                return BODescription.Resource;
            }
        }

        /// <summary>
        /// With no definition, as on the Resource entry, the value type falls back to Text.
        /// </summary>
        public ResourceFieldDataType ValueType => Field?.DataType ?? ResourceFieldDataType.Text;

        /// <summary>
        /// Only the Resource entry requires values, so HasValues is true for every other entry even
        /// when Values is empty.
        /// </summary>
        public bool ValueRequired => IsResource();

        public ResourceInfoMapFieldValueList Values { get; }

        public bool HasValues()
        {
            if (ValueRequired)
            {
                return Values.Count > 0;
            }
            return true;
        }

        internal bool GetValue(ICoreResourceInfoValueContainer source, out IResourceInfoValue value)
        {
            return GetValue(source.GetValue(this), out value);
        }

        /// <summary>
        /// A null source is accepted only when no value is required. An IResourceInfoValue is taken
        /// as is. The Resource entry maps a Resource to its rate table element and fails if none is
        /// found. A field entry accepts a ResourceFieldValueRule only when its rule is None, and
        /// then takes the rule's inner value. Anything else returns false; for example, a null
        /// source on the Resource entry yields a null value and false.
        /// </summary>
        internal bool GetValue(object sourceValue, out IResourceInfoValue value)
        {
            if (sourceValue == null)
            {
                value = null;
                return !ValueRequired;
            }
            value = (sourceValue as IResourceInfoValue);
            if (value != null)
            {
                return true;
            }
            if (IsResource())
            {
                if (sourceValue is Resource)
                {
                    value = Parent.RateTableElements?.Find((Resource)sourceValue) as IResourceInfoValue;
                    return value != null;
                }
            }
            else if (sourceValue is ResourceFieldValueRule)
            {
                ResourceFieldValueRule container = (ResourceFieldValueRule)sourceValue;
                if (container.Rule == ResourceFieldRuleType.None)
                {
                    value = container.Value;
                    return true;
                }
            }
            return false;
        }

        public ResourceInfoMapField BaseField { get; private set; }

        public ResourceInfoMapRelatedFieldCollection RelatedFields { get; }

        /// <summary>
        /// Depends on BaseField, so callers must read it before BaseField changes.
        /// </summary>
        private ResourceInfoMapRelatedFieldCollection ParentRelatedFields
        {
            get
            {
                if (BaseField != null)
                {
                    return BaseField.RelatedFields;
                }
                return Parent.RelatedFields;
            }
        }

        public bool HasRelations()
        {
            if (!IsRelated())
            {
                return HasRelated();
            }
            return true;
        }

        public bool IsRelated()
        {
            return BaseField != null;
        }

        public bool HasRelated()
        {
            return RelatedFields.Any();
        }

        /// <summary>
        /// Walks up the base chain of other and returns true if this field appears in it. It
        /// returns false at once when this field has no related fields, when other is null, or when
        /// other is this field.
        /// </summary>
        public bool IsBaseOf(ResourceInfoMapField other)
        {
            if (!HasRelated() || other == null || other == this)
            {
                return false;
            }
            for (ResourceInfoMapField baseField = other.BaseField; baseField != null; baseField = baseField.BaseField)
            {
                if (baseField == this)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsSelectable()
        {
            if (HasRelations())
            {
                return IsSelectableCore(true, true);
            }
            return false;
        }

        /// <summary>
        /// A required value list must be non-empty. With checkBaseFields, every ancestor must pass
        /// only its own value check, without recursing. With checkRelatedFields, at least one
        /// related field must be selectable, and this recurses down the related subtree. Example:
        /// an entry whose Resource base has no values is not selectable.
        /// </summary>
        internal bool IsSelectableCore(bool checkBaseFields = false, bool checkRelatedFields = true)
        {
            if (ValueRequired && Values.Count == 0)
            {
                return false;
            }
            if (checkBaseFields)
            {
                for (ResourceInfoMapField resourceInformationField = BaseField; resourceInformationField != null; resourceInformationField = resourceInformationField.BaseField)
                {
                    if (!resourceInformationField.IsSelectableCore(false, false))
                    {
                        return false;
                    }
                }
            }
            if (checkRelatedFields && RelatedFields.Any())
            {
                foreach (ResourceInfoMapField relatedField in RelatedFields.items)
                {
                    // One selectable related field is enough; the rest are not checked.
                    if (relatedField.IsSelectableCore(false, true))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// The field is removed from the old related collection before BaseField changes, because
        /// ParentRelatedFields follows BaseField. It is re-added to the new collection only if it
        /// still has relations, and UpdateId then sets or clears the id.
        /// </summary>
        internal bool SetBaseField(ResourceInfoMapField value)
        {
            if (BaseField == value)
            {
                return false;
            }
            ParentRelatedFields.Remove(this);
            BaseField = value;
            if (HasRelations())
            {
                ParentRelatedFields.Add(this);
            }
            UpdateId();
            return true;
        }

        /// <summary>
        /// Called when this field's own related fields change. Gaining relations registers the
        /// field and assigns an id; losing them unregisters it and clears the id.
        /// </summary>
        internal void OnRelatedFieldsChanged()
        {
            if (HasRelations())
            {
                ParentRelatedFields.Add(this);
            }
            else
            {
                ParentRelatedFields.Remove(this);
            }
            UpdateId();
        }

        protected override void OnChanged()
        {
            base.OnChanged();
            RaiseOnChanged();
        }

        /// <summary>
        /// An existing id is kept while relations remain, so it stays stable. Returns whether the
        /// id changed.
        /// </summary>
        private bool UpdateId()
        {
            if (HasRelations())
            {
                if (HasId)
                {
                    return false;
                }
                return SetId(EntityId.NewId());
            }
            return SetId(EntityId.Null);
        }

        /// <summary>
        /// Keeps ParentCollection.itemById in sync by removing the entry under the old id and
        /// adding it under the new one. A Null id is never indexed.
        /// </summary>
        internal bool SetId(EntityId value)
        {
            if (id == value)
            {
                return false;
            }
            if (HasId)
            {
                ParentCollection.itemById.Remove(id);
            }
            id = value;
            if (HasId)
            {
                ParentCollection.itemById.Add(this);
            }
            return true;
        }

        internal bool Update(EntityId id, ResourceInfoMapField baseField)
        {
            // The non-short-circuit | makes SetBaseField run even when SetId already reports a
            // change.
            return SetId(id) | SetBaseField(baseField);
        }

        /// <summary>
        /// Without a transaction, the field is disposed at once. With one, it is kept alive for
        /// undo, flagged Deleted and unregistered from its related collection. In both cases it
        /// leaves the owning collection.
        /// </summary>
        internal void Delete(Transaction transaction = null, bool notify = true)
        {
            if (transaction == null)
            {
                this.Dispose();
            }
            else
            {
                transaction.Push(new UndoDeleteCommand(this), false);
                SetStateFlags(StateFlags.Deleted, true);
                ParentRelatedFields.Remove(this);
            }
            ParentCollection.Remove(this, notify);
        }

        /// <summary>
        /// Does nothing if the field is already disposed, and disposes the field instead of
        /// restoring it if the collection has been disposed. Otherwise it clears Deleted,
        /// re-registers the field when it has relations, and re-adds it, which also re-indexes it
        /// by id and field.
        /// </summary>
        private void UndoDelete()
        {
            if (!IsDisposed())
            {
                if (ParentCollection.IsDisposed())
                {
                    this.Dispose();
                    return;
                }
                SetStateFlags(StateFlags.Deleted, false);
                if (HasRelations())
                {
                    ParentRelatedFields.Add(this);
                }
                ParentCollection.Add(this);
            }
        }
    }
}
