/*
 * Describes one resource field of a component as a filter property whose value is a
 * ResourceFieldValueFilter, which holds either a standard value from the field's list or text.
 * Indexing, definition lookup, description and the undefined test follow the same rules as the
 * resource field value descriptor, and only descriptors with an int index in their Id support
 * values. Filters are read from and written to the ResourceFieldsFilterBuffer that
 * CoreGetValueBuffer returns. PreProcessValue turns text on text-typed fields into a value filter
 * when it matches a list entry. EnsureValidValue checks that value filters belong to this field
 * and that text filters are simple text patterns on text fields.
 */
using global::System;
using global::System.Diagnostics;

using static global::System.FormattableString;

using static global::VALNOTEC.ProPricer.Data.DataExtensions;
using static global::VALNOTEC.ProPricer.Model.General.BOPropertyDescription;

using global::VALNOTEC.Core.Collections;

using global::VALNOTEC.ProPricer.Data;
using global::VALNOTEC.ProPricer.Model.General;
using global::VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core
{

  public abstract class ResourceFieldValueFilterPropertyDescriptorBase<TObject>
    : BOValueTypePropertyDescriptor<TObject, ResourceFieldValueFilter>
    where TObject : IBOComponent
  {
    #region Construction

    /// <summary>
    /// An Id without an index is allowed. A negative index fails at construction with
    /// IndexOutOfRangeException.
    /// </summary>
    protected ResourceFieldValueFilterPropertyDescriptorBase(BOPropertyId id)
      : base(id)
    {

      int? index = this.FieldIndex;

      if(index.HasValue && index.Value < 0)
        throw new IndexOutOfRangeException();

    }

    #endregion
    #region Properties

    /// <summary>
    /// Null when the descriptor is unindexed. Otherwise it is the position from the virtual Core
    /// pair below.
    /// </summary>
    internal int? FieldIndex
    {
      [DebuggerStepThrough]
      get { return this.CoreHasFieldIndex() ? this.CoreGetFieldIndex() : (int?)null; }
    }

    #endregion
    #region Methods

    /// <summary>
    /// This returns the same descriptor when its index already matches. For example, a descriptor
    /// at field 1 returns itself for ToIndexed(1) and goes to CoreToIndexed for ToIndexed(4).
    /// </summary>
    internal ResourceFieldValueFilterPropertyDescriptorBase<TObject> ToIndexed(int index)
    {

      if(index < 0)
        throw new IndexOutOfRangeException();

      int? fieldIndex = this.FieldIndex;

      return fieldIndex.HasValue && fieldIndex.Value == index ? this : this.CoreToIndexed(index);

    }

    #endregion
    #region Internal Methods

    /*
     * NOTE:
     * Since custom fields are per-context and by default they are not definable (ie DescriptorBase.IsDefinable),
     * internal methods here operate with context and not component.
     **/

    internal IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(TObject component)
    {
      return this.InternalGetFieldDefinitions(component.GetContext());
    }

    internal abstract IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(IComponentContext context);

    /// <summary>
    /// On an unindexed descriptor, FieldIndex.Value throws InvalidOperationException.
    /// </summary>
    internal IResourceFieldDefinition InternalGetFieldDefinition(IComponentContext context)
    {
      return this.InternalGetFieldDefinitions(context)[this.FieldIndex.Value];
    }

    internal IResourceFieldDefinition InternalGetFieldDefinition(TObject component)
    {
      return this.InternalGetFieldDefinition(component.GetContext());
    }

    #endregion
    #region Public Methods

    /*
     * NOTE:
     * Since we EnsureIsDefined(context) here, we don't need to use IEvaluationContext, but ordinary context (which is not definable).
     **/

    public IResourceFieldDefinition GetFieldDefinition(IComponentContext context)
    {
      this.EnsureIsDefined(context);
      return this.InternalGetFieldDefinition(context);
    }

    public IResourceFieldDefinition GetFieldDefinition(TObject component)
    {
      this.EnsureIsDefined(component);
      return this.InternalGetFieldDefinition(component);
    }

    #endregion
    #region Protected - Methods

    protected virtual bool CoreHasFieldIndex()
    {
      return this.Id.HasIndexOfType<int>();
    }

    protected virtual int CoreGetFieldIndex()
    {
      return this.Id.GetIndexOfType<int>();
    }

    /// <summary>
    /// The general ToIndexed&lt;int&gt; result is cast, so it must yield this descriptor type.
    /// </summary>
    protected virtual ResourceFieldValueFilterPropertyDescriptorBase<TObject> CoreToIndexed(int index)
    {
      return (ResourceFieldValueFilterPropertyDescriptorBase<TObject>)this.ToIndexed<int>(index);
    }

    #endregion

    /// <summary>
    /// Supplies the component's filter buffer. CoreGetValue and CoreSetValue both address it by
    /// FieldIndex, so they need an indexed descriptor.
    /// </summary>
    internal abstract ResourceFieldsFilterBuffer CoreGetValueBuffer(TObject component);

    #region Overridden Members

    /// <summary>
    /// Only an indexed descriptor has a filter slot to read or write.
    /// </summary>
    protected sealed override bool CoreSupportsValue()
    {
      return this.CoreHasFieldIndex();
    }

    #endregion
    #region Protected - Methods

    /// <summary>
    /// An unindexed descriptor gets the generic ResourceField text. An indexed one validates the
    /// context and takes the Name of its definition.
    /// </summary>
    protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
    {

      int? index = this.FieldIndex;

      if(!index.HasValue)    // default for undefined
        return ResourceField.Value;

      this.EnsureValidContext(context);

      return this.InternalGetFieldDefinitions(context)[index.Value].Name;

    }

    /// <summary>
    /// An index at or past the definition count of the context marks the field as undefined. An
    /// unindexed descriptor never counts as undefined.
    /// </summary>
    protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
    {

      int? index = this.FieldIndex;

      return BOPropertyAttribute.Fixed(index.HasValue && index.Value >= this.InternalGetFieldDefinitions(context).Count);

    }

    /// <summary>
    /// The filter stored in the buffer at this position becomes the property value.
    /// </summary>
    protected sealed override BOPropertyValue<ResourceFieldValueFilter> CoreGetValue(TObject component)
    {

      ResourceFieldsFilterBuffer buffer = this.CoreGetValueBuffer(component);
      return buffer.GetValue(this.FieldIndex.Value);

    }

    /// <summary>
    /// ResourceFieldValueFilter.Empty is the substitute for an empty value, the same filter that
    /// CoreSetValue stores when it is given an empty value.
    /// </summary>
    protected sealed override ResourceFieldValueFilter? CoreGetEmptySubstitute()
    {
      return ResourceFieldValueFilter.Empty;
    }

    /// <summary>
    /// Only text filters on text-typed fields are changed here. If the field's value list finds an
    /// entry for the text, the filter becomes a value filter for that entry. Unmatched text stays a
    /// text filter, and so does text on a field of another type.
    /// </summary>
    protected override void PreProcessValue(TObject component, ref BOPropertyValue<ResourceFieldValueFilter> value)
    {

      base.PreProcessValue(component, ref value);

      if(value.HasValue && value.Value.IsText)
      {

        IResourceFieldDefinition field = this.InternalGetFieldDefinition(component);

        if(field.DataType.IsText())
        {

          IResourceFieldStandardValue fromList = field.ValueList.Find(value.Value.Text);

          if(fromList != null)
            value = ResourceFieldValueFilter.FromValue(fromList);

        }

      }

    }

    /// <summary>
    /// Empty values pass. Value filters are checked for ownership, and text filters for field type
    /// and pattern form.
    /// </summary>
    protected override void EnsureValidValue(TObject component, BOPropertyValue<ResourceFieldValueFilter> value)
    {

      base.EnsureValidValue(component, value);

      if(value.IsEmpty)
        return;

      ResourceFieldValueFilter item = value.Value;

      if(item.IsValue)
      {

        // The entry must belong to this field's own definition object, so an entry from another
        // field's list is rejected.
        if(!ReferenceEquals(item.Value.Parent, this.InternalGetFieldDefinition(component))) // expected resource field filter parent
          throw BOPropertyExceptions.InvalidValue(component, this, item, AssertionMessage.ValueNotFromSameResourceFieldList.Value, false);

      }
      else if(item.IsText)
      {

        // Text filters are accepted only on text-typed fields. Any other data type throws
        // NotSupportedException.
        if(!this.InternalGetFieldDefinition(component).DataType.IsText())
          throw new NotSupportedException();

        if(!item.IsTextPattern) // when it is not simple text pattern
          throw BOPropertyExceptions.InvalidValue(component, this, item.Text, BOPropertyExceptionMessage.InvalidValue_ResourceFieldTextPattern, false); // we don't allow patterns yet

      }

    }

    /// <summary>
    /// An empty value is stored as ResourceFieldValueFilter.Empty, so the buffer slot always
    /// receives a filter.
    /// </summary>
    protected override void CoreSetValue(TObject component, BOPropertyValue<ResourceFieldValueFilter> value)
    {

      ResourceFieldsFilterBuffer buffer = this.CoreGetValueBuffer(component);
      buffer.SetValue(this.FieldIndex.Value, value.GetValueOrDefault(ResourceFieldValueFilter.Empty));

    }

    #endregion

  }

}
