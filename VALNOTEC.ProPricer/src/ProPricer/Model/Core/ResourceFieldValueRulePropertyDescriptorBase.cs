/*
 * Describes a ResourceFieldValueRule property on a component whose property id may carry an int
 * index into the context's resource field definitions. An unindexed descriptor stands for the
 * field group: it supports no value and reports a generic description, and ToIndexed turns it into
 * a per-field descriptor. Indexed descriptors read and write rules at slot FieldIndex of a
 * ResourceFieldsRuleBuffer supplied by the subclass. They reject rules that belong to another
 * field's definition.
 */
using System;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class ResourceFieldValueRulePropertyDescriptorBase<TObject> :
      BOValueTypePropertyDescriptor<TObject, ResourceFieldValueRule>
      where TObject : IBOComponent {
        internal abstract IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(IComponentContext context);
        internal abstract ResourceFieldsRuleBuffer CoreGetValueBuffer(TObject component);

        protected ResourceFieldValueRulePropertyDescriptorBase(BOPropertyId id) : base(id) {
            // A negative index is rejected as soon as the descriptor is built; an id without an
            // index (null) is allowed.
            var index = this.FieldIndex;
            if (index != null && index < 0)
                throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Null when the id carries no int index; otherwise the index itself, so an id indexed with
        /// 2 yields 2.
        /// </summary>
        internal int? FieldIndex {
            [DebuggerStepThrough]
            get {
                if (!this.CoreHasFieldIndex())
                    return null;
                return this.CoreGetFieldIndex();
            }
        }

        /// <summary>
        /// Returns this when the descriptor already has the requested index, as with ToIndexed(3)
        /// on a descriptor indexed 3. Otherwise, including from the unindexed form, CoreToIndexed
        /// builds the new descriptor.
        /// </summary>
        internal ResourceFieldValueRulePropertyDescriptorBase<TObject> ToIndexed(int index) {
            if (index < 0)
                throw new IndexOutOfRangeException();
            var currentIndex = this.FieldIndex;
            if (currentIndex != null && currentIndex.Value == index)
                return this;
            return this.CoreToIndexed(index);
        }

        internal IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(TObject component) {
            return this.InternalGetFieldDefinitions(component.GetContext());
        }

        internal IResourceFieldDefinition InternalGetFieldDefinition(IComponentContext context) {
            // Casting a null FieldIndex to int throws InvalidOperationException, so only indexed
            // descriptors can use this lookup.
            return this.InternalGetFieldDefinitions(context)[(int)this.FieldIndex];
        }

        internal IResourceFieldDefinition InternalGetFieldDefinition(TObject component) {
            return this.InternalGetFieldDefinition(component.GetContext());
        }

        public IResourceFieldDefinition GetFieldDefinition(IComponentContext context) {
            // The public forms run EnsureIsDefined before the lookup; the internal forms above
            // skip it.
            this.EnsureIsDefined(context);
            return this.InternalGetFieldDefinition(context);
        }

        public IResourceFieldDefinition GetFieldDefinition(TObject component) {
            this.EnsureIsDefined(component);
            return this.InternalGetFieldDefinition(component);
        }

        protected virtual bool CoreHasFieldIndex() {
            // By default the index comes from the property id. A subclass that overrides this must
            // override CoreGetFieldIndex to match.
            return this.Id.HasIndexOfType<int>();
        }

        protected virtual int CoreGetFieldIndex() {
            return this.Id.GetIndexOfType<int>();
        }

        protected virtual ResourceFieldValueRulePropertyDescriptorBase<TObject> CoreToIndexed(int index) {
            // The result of ToIndexed<int> is cast through object to this type; a result of any
            // other type fails with InvalidCastException.
            return (ResourceFieldValueRulePropertyDescriptorBase<TObject>)(object)this.ToIndexed<int>(index);
        }

        /// <summary>
        /// Only indexed descriptors carry a value; the group-level descriptor has none.
        /// </summary>
        protected sealed override bool CoreSupportsValue() {
            return this.CoreHasFieldIndex();
        }

        protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context) {
            // When indexed, the context is validated first and the name of the definition at that
            // index is returned; otherwise the generic ResourceField description is used.
            var index = this.FieldIndex;
            if (index != null) {
                this.EnsureValidContext(context);
                return (BOPropertyAttribute<string>)this.InternalGetFieldDefinitions(context)[(int)index].Name;
            }
            return (BOPropertyAttribute<string>)BOPropertyDescription.ResourceField.Value;
        }

        protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
            var index = this.FieldIndex;
            // Undefined only when the index is at or past the end of the definitions, as with
            // index 4 and 4 definitions. An unindexed descriptor is never undefined.
            return BOPropertyAttribute.Fixed(index != null && index >= this.InternalGetFieldDefinitions(context).Count);
        }

        protected sealed override BOPropertyValue<ResourceFieldValueRule> CoreGetValue(TObject component) {
            // The buffer slot is FieldIndex; CoreSupportsValue limits values to indexed
            // descriptors.
            var buffer = this.CoreGetValueBuffer(component);
            return buffer.GetValue((int)this.FieldIndex);
        }

        protected sealed override ResourceFieldValueRule? CoreGetEmptySubstitute() {
            // An empty value is represented by ResourceFieldValueRule.Empty.
            return ResourceFieldValueRule.Empty;
        }

        protected override void EnsureValidValue(TObject component, BOPropertyValue<ResourceFieldValueRule> value) {
            base.EnsureValidValue(component, value);
            // Empty values skip the parent check.
            if (value.IsEmpty)
                return;
            var newValue = value.Value;
            // A rule with no underlying value is accepted, and so is one whose Parent is the same
            // object as this field's definition (checked by reference). Any other rule raises
            // InvalidValue.
            if (newValue.Value == null || object.ReferenceEquals(newValue.Value.Parent, this.InternalGetFieldDefinition(component)))
                return;
            throw BOPropertyExceptions.InvalidValue(component, this, newValue, AssertionMessage.ValueNotFromSameResourceFieldList.Value, false);
        }

        protected sealed override void CoreSetValue(TObject component, BOPropertyValue<ResourceFieldValueRule> value) {
            var buffer = this.CoreGetValueBuffer(component);
            // An empty value is stored as ResourceFieldValueRule.Empty, so the buffer always
            // receives a rule and never an empty marker.
            buffer.SetValue((int)this.FieldIndex, value.GetValueOrDefault(ResourceFieldValueRule.Empty));
        }
    }
}
