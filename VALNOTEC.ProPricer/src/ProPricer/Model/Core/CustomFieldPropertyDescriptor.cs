/*
 * Exposes one custom field of a component as a property, chosen by the integer index carried in
 * the property id. An id without an index stands for the custom-field family as a whole and holds
 * no value. Field definitions come from the library of the component's context. Values live in a
 * per-component CustomFieldCollectionBuffer, addressed by the same index. Incoming values are
 * pre-processed and validated against the field definition's data type. Text and number values are
 * passed to private nested descriptors, which apply plain-text and decimal rules using the field's
 * maximum length and decimal count.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {

  #region CustomFieldPropertyDescriptor

  public abstract class CustomFieldPropertyDescriptor<TObject>
      : BOValueTypePropertyDescriptor<TObject, CustomFieldValue>, ICustomFieldPropertyDescriptor
      where TObject : class, ICoreEditableObject {
    public static readonly BOCorePropertyId BaseId =
        PropertyIds.CustomField;
    /// <summary>
    /// Both helpers are created in the constructor only when SupportsValue is true, that is, when
    /// the id has an index; otherwise they stay null.
    /// </summary>
    private TextValueDescriptor textValueDescriptor;
    private NumericValueDescriptor numericValueDescriptor;

    #region Accessing field information

    #region FieldIndex
    /// <summary>
    /// Null for an id without an index; otherwise the index into the library's field definitions,
    /// so index 2 selects the third definition.
    /// </summary>
    internal int? FieldIndex {
      get {
        if (!Id.HasIndex) { return null; }
        return Id.GetIndexOfType<int>();
      }
    }
    #endregion

    #region CoreGetFieldDefinitions
    /// <summary>
    /// Each subclass picks the library's definition collection that fits its component type; the
    /// index refers into that collection.
    /// </summary>
    internal abstract ICustomFieldDefinitionCollection<ICustomFieldDefinition>
        CoreGetFieldDefinitions(Library target);
    #endregion

    #region InternalGetFieldDefinitions

    internal ICustomFieldDefinitionCollection<ICustomFieldDefinition> InternalGetFieldDefinitions(
        IComponentContext context) => CoreGetFieldDefinitions(context.Library);

    internal ICustomFieldDefinitionCollection<ICustomFieldDefinition> InternalGetFieldDefinitions(
        TObject component) => InternalGetFieldDefinitions(component.ComponentContext);

    ICustomFieldDefinitionCollection<ICustomFieldDefinition>
        ICustomFieldPropertyDescriptor.GetFieldDefinitions(IBusinessObject component) =>
        InternalGetFieldDefinitions(component.ComponentContext);
    #endregion

    #region InternalGetFieldDefinition
    /// <summary>
    /// FieldIndex.Value throws InvalidOperationException for an id without an index. The public
    /// GetFieldDefinition overloads run EnsureIsDefined first.
    /// </summary>
    internal ICustomFieldDefinition InternalGetFieldDefinition(IComponentContext context) {
      return InternalGetFieldDefinitions(context)[FieldIndex.Value];
    }
    internal ICustomFieldDefinition InternalGetFieldDefinition(TObject component) => InternalGetFieldDefinition(component.ComponentContext);
    #endregion

    #region GetFieldDefinition
    public ICustomFieldDefinition GetFieldDefinition(IComponentContext context) {
      EnsureIsDefined(context); return InternalGetFieldDefinition(context);
    }
    public ICustomFieldDefinition GetFieldDefinition(TObject component) {
      EnsureIsDefined(component); return InternalGetFieldDefinition(component);
    }
    #endregion

    #region CoreSupportsValue
    /// <summary>
    /// Only indexed ids carry a value; the family descriptor without an index has none.
    /// </summary>
    protected sealed override bool CoreSupportsValue() => Id.HasIndex;
    #endregion

    #region CoreGetDescription
    /// <summary>
    /// An indexed descriptor uses the field definition's name as its description; without an index
    /// the base description applies.
    /// </summary>
    protected sealed override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context) {
      if (!Id.HasIndex) { return base.CoreGetDescription(context); }
      EnsureValidContext(context);
      return InternalGetFieldDefinition(context).Name;
    }
    #endregion
    #region CoreIsUndefined
    /// <summary>
    /// The attribute is fixed: undefined when the index lies past the library's definitions. With 5
    /// definitions (indexes 0 to 4), index 5 is undefined. An id without an index is never
    /// undefined here.
    /// </summary>
    protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
      int? fieldIndex = FieldIndex;
      return BOPropertyAttribute.Fixed(fieldIndex != null &&
                                       fieldIndex >= InternalGetFieldDefinitions(context).Count);
    }

    /// <summary>
    /// A negative index is rejected at construction. Comparing a null FieldIndex with 0 yields
    /// false, so ids without an index pass.
    /// </summary>
    internal CustomFieldPropertyDescriptor(BOPropertyId id) : base(id) {
      if (FieldIndex < 0) { throw new IndexOutOfRangeException(); }
      // The helpers share this descriptor's id, so their text and decimal rules apply to this same
      // property.
      if (SupportsValue) {
        textValueDescriptor = new TextValueDescriptor(this);
        numericValueDescriptor = new NumericValueDescriptor(this);
      }
    }
    #endregion

    #region CoreGetEmptySubstitute
    /// <summary>
    /// CustomFieldValue.Empty is offered as the substitute for an empty property value.
    /// </summary>
    protected override CustomFieldValue? CoreGetEmptySubstitute() => CustomFieldValue.Empty;
    #endregion

    #region CoreGetValue
    /// <summary>
    /// Subclasses supply the buffer holding all of a component's custom field values; reads and
    /// writes use the slot at FieldIndex.
    /// </summary>
    internal abstract CustomFieldCollectionBuffer CoreGetValueBuffer(TObject component);

    protected override BOPropertyValue<CustomFieldValue> CoreGetValue(TObject component) {
      CustomFieldCollectionBuffer valueBuffer = CoreGetValueBuffer(component);
      // Reads the slot at this descriptor's index and converts it with ToPropertyValue.
      return valueBuffer.GetValue(FieldIndex.Value).ToPropertyValue();
    }
    #endregion

    #region ConvertGenericValue
    /// <summary>
    /// A CustomFieldValue passes through unchanged. Anything else is wrapped by the
    /// CustomFieldValue(object) constructor, which decides the resulting value type.
    /// </summary>
    protected override CustomFieldValue ConvertGenericValue(
        TObject component, object value) {
      if (value is CustomFieldValue) { return (CustomFieldValue)value; }
      return new CustomFieldValue(value);
    }
    #endregion

    #region PreProcessValue
    protected override void PreProcessValue(
        TObject component, ref BOPropertyValue<CustomFieldValue> value) {
      base.PreProcessValue(component, ref value);
      // An empty value gets no type-specific processing.
      if (value.IsEmpty) { return; }

      // Only text and number values are pre-processed; date and list values pass through
      // unchanged.
      switch (value.Value.Type) {
        case CustomFieldValueType.Text:
          textValueDescriptor.PreProcessValue(component, ref value);
          break;
        case CustomFieldValueType.Number:
          numericValueDescriptor.PreProcessValue(component, ref value);
          break;
      }
    }
    #endregion

    #region EnsureValidValue

    protected override void EnsureValidValue(
        TObject component, BOPropertyValue<CustomFieldValue> value) {
      base.EnsureValidValue(component, value);
      if (value.IsEmpty) { return; }
      // The definition is read from the component's library, and its DataType decides which value
      // type is accepted.
      var fieldDefinition = InternalGetFieldDefinition(component);
      CustomFieldDataType dataType = fieldDefinition.DataType;
      CustomFieldValueType valueType = value.Value.Type;
      // Each data type accepts exactly one value type: Text takes Text, Number takes Number, Date
      // takes Date, and List takes StandardValue. A number sent to a text field therefore raises
      // InvalidValue. A data type outside these four is not matched here.
      if (dataType == CustomFieldDataType.Text && valueType !=
              CustomFieldValueType.Text ||
          dataType == CustomFieldDataType.Number && valueType !=
              CustomFieldValueType.Number ||
          dataType == CustomFieldDataType.Date && valueType !=
              CustomFieldValueType.Date ||
          dataType == CustomFieldDataType.List && valueType !=
              CustomFieldValueType.StandardValue) {
        throw BOPropertyExceptions.InvalidValue(
            component, this, value.Value, AssertionMessage.ValueNotFromTheExpectedType,
            false);
      }
      // Text and number values go through the helpers' rules, and list values are checked for
      // ownership. Date values get no check beyond the type match above.
      switch (valueType) {
        case CustomFieldValueType.Text:
          textValueDescriptor.EnsureValidValue(component, value);
          return;
        case CustomFieldValueType.Number:
          numericValueDescriptor.EnsureValidValue(component, value);
          return;
        case CustomFieldValueType.StandardValue:
          // The cast to object forces a reference comparison, so the option must belong to this
          // very field definition and not to another list field.
          if ((object)value.Value.StandardValue.Parent != fieldDefinition) {
            throw BOPropertyExceptions.InvalidValue(
                component, this, value.Value, AssertionMessage.ValueNotFromSameCustomFieldList,
                false);
          }
          return;
      }
    }
    #endregion

    #region CoreSetValue
    protected override void CoreSetValue(TObject component, BOPropertyValue<CustomFieldValue> value) {
      CustomFieldCollectionBuffer valueBuffer = CoreGetValueBuffer(component);
      // Writes the value, converted by ToNullable, into the slot at this descriptor's index.
      valueBuffer.SetValue(FieldIndex.Value, value.ToNullable());
    }
    #endregion
    #endregion

    #region TextValueDescriptor

    /// <summary>
    /// Applies plain-text rules to the Text of a custom field value by reusing
    /// BOPlainTextPropertyDescriptor under the owner's id.
    /// </summary>
    private sealed class TextValueDescriptor : BOPlainTextPropertyDescriptor<TObject> {
      private CustomFieldPropertyDescriptor<TObject> baseDescriptor;

      #region Constructor

      internal TextValueDescriptor(
          CustomFieldPropertyDescriptor<TObject> baseDescriptor) : base(baseDescriptor.Id) {
        this.baseDescriptor = baseDescriptor;
      }
      #endregion
      #region GetBaseDescriptor
      /// <summary>
      /// Reports the owning custom field descriptor as its base.
      /// </summary>
      public override BOPropertyDescriptor<TObject> GetBaseDescriptor() => baseDescriptor;
      #endregion
      #region CoreGetValue
      protected override BOPropertyValue<string> CoreGetValue(TObject component) {
        var value = baseDescriptor.CoreGetValue(component);
        // Projects the stored custom value onto its Text; an empty stored value stays empty.
        return value.IsEmpty ? BOPropertyValue<string>.Empty : value.Value.Text;
      }
      #endregion
      #region CoreGetMaxLength
      protected override int CoreGetMaxLength(IComponentContext context) {
        // Without an index there is no field definition to ask, so a limit of 255 applies.
        if (!Id.HasIndex) { return 255; }
        return baseDescriptor.InternalGetFieldDefinition(context).MaxLength;
      }
      #endregion
      #region PreProcessValue
      internal void PreProcessValue(TObject component,
          ref BOPropertyValue<CustomFieldValue> value) {
        // The text makes a round trip. It goes through plain-text pre-processing, then returns as
        // a custom field value, or as an empty value if pre-processing emptied it.
        var processedValue = (BOPropertyValue<string>)value.Value.Text;
        base.PreProcessValue(component, ref processedValue);
        if (processedValue.IsEmpty) {
          value = BOPropertyValue<CustomFieldValue>.Empty;
        } else {
          value = (CustomFieldValue)processedValue.Value;
        }
      }
      #endregion
      #region EnsureValidValue
      internal void EnsureValidValue(TObject component,
          BOPropertyValue<CustomFieldValue> value) {
        // Validates only the Text part, against the plain-text rules and the field's MaxLength.
        base.EnsureValidValue(component, value.Value.Text);
      }
      #endregion
    }
    #endregion

    #region NumericValueDescriptor

    /// <summary>
    /// The number counterpart reuses the decimal descriptor under the owner's id, with the field's
    /// Decimals as precision.
    /// </summary>
    private class NumericValueDescriptor : BODecimalPropertyDescriptor<TObject> {
      private CustomFieldPropertyDescriptor<TObject> baseDescriptor;

      #region Constructor

      internal NumericValueDescriptor(
          CustomFieldPropertyDescriptor<TObject> baseDescriptor) : base(baseDescriptor.Id) {
        this.baseDescriptor = baseDescriptor;
      }
      #endregion
      #region GetBaseDescriptor
      public sealed override BOPropertyDescriptor<TObject> GetBaseDescriptor() => baseDescriptor;
      #endregion
      #region CoreGetValue
      protected sealed override BOPropertyValue<double> CoreGetValue(TObject component) {
        var value = baseDescriptor.CoreGetValue(component);
        // Empty when the stored value is empty or has no number.
        return value.IsEmpty || !value.Value.Number.HasValue ? BOPropertyValue<double>.Empty : value.Value.Number.Value;
      }
      #endregion
      #region CoreGetPrecision
      /// <summary>
      /// Precision comes from the field definition's Decimals.
      /// </summary>
      protected sealed override int? CoreGetPrecision(IComponentContext context) =>
          baseDescriptor.InternalGetFieldDefinition(context).Decimals;
      #endregion
      #region PreProcessValue
      internal void PreProcessValue(TObject component,
          ref BOPropertyValue<CustomFieldValue> value) {
        // Reached only from the outer switch for values of type Number. Number.Value throws
        // InvalidOperationException if such a value holds no number.
        var processedValue = (BOPropertyValue<double>)value.Value.Number.Value;
        base.PreProcessValue(component, ref processedValue);
        if (processedValue.IsEmpty) {
          value = BOPropertyValue<CustomFieldValue>.Empty;
        } else {
          value = (CustomFieldValue)processedValue.Value;
        }
      }
      #endregion
      #region EnsureValidValue
      internal void EnsureValidValue(TObject component,
          BOPropertyValue<CustomFieldValue> value) {
        // Checks the number against the decimal rules, which use the field's Decimals.
        base.EnsureValidValue(component, value.Value.Number.Value);
      }
      #endregion
    }
    #endregion
  }
  #endregion
}
