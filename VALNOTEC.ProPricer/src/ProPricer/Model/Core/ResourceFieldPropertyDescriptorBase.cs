/*
 * Describes one resource field of a component as a reference property whose value is a standard
 * value from that field's value list. A descriptor is either unindexed, with no int index in its
 * Id, or bound to one field position. Only indexed descriptors support values, and ToIndexed
 * derives an indexed descriptor from any descriptor. Field definitions are looked up per context,
 * so the description, the undefined state and value validation all depend on that context's
 * definition collection. Values are read and written by position through the
 * ResourceFieldCollectionBuffer that GetBuffer returns by reference.
 */
using global::System;
using global::System.Diagnostics;

using static global::System.FormattableString;

using static global::VALNOTEC.ProPricer.Model.General.BOPropertyDescription;

using global::VALNOTEC.Core.Collections;

using global::VALNOTEC.ProPricer.Data;
using global::VALNOTEC.ProPricer.Model.General;
using global::VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core
{
  public abstract class ResourceFieldPropertyDescriptorBase<TObject>
    : BOReferencePropertyDescriptor<TObject, IResourceFieldStandardValue>
    where TObject : IBOComponent
  {
    #region Construction

    /// <summary>
    /// An Id without an index is allowed. An Id with a negative index fails here at construction
    /// with IndexOutOfRangeException.
    /// </summary>
    protected ResourceFieldPropertyDescriptorBase(BOPropertyId id)
      : base(id)
    {

      int? index = this.FieldIndex;

      if(index.HasValue && index.Value < 0)
        throw new IndexOutOfRangeException();

    }

    #endregion
    #region Properties

    /// <summary>
    /// Null for an unindexed descriptor. Otherwise it is the position from the virtual
    /// CoreHasFieldIndex/CoreGetFieldIndex pair.
    /// </summary>
    internal int? FieldIndex
    {
      [DebuggerStepThrough]
      get { return this.CoreHasFieldIndex() ? this.CoreGetFieldIndex() : (int?)null; }
    }

    #endregion
    #region Methods

    /// <summary>
    /// This avoids building a new descriptor when the index already matches. For example, a
    /// descriptor for field 2 returns itself for ToIndexed(2), while ToIndexed(3) goes to
    /// CoreToIndexed.
    /// </summary>
    internal ResourceFieldPropertyDescriptorBase<TObject> ToIndexed(int index)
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
    /// Requires an indexed descriptor: on an unindexed one, FieldIndex.Value throws
    /// InvalidOperationException.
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

    /// <summary>
    /// FieldIndex, ToIndexed, CoreSupportsValue and the constructor check all go through this
    /// virtual pair, so an override changes all of them together.
    /// </summary>
    protected virtual bool CoreHasFieldIndex()
    {
      return this.Id.HasIndexOfType<int>();
    }

    protected virtual int CoreGetFieldIndex()
    {
      return this.Id.GetIndexOfType<int>();
    }

    /// <summary>
    /// The general ToIndexed&lt;int&gt; result is cast back to this descriptor type, so it must
    /// produce a ResourceFieldPropertyDescriptorBase&lt;TObject&gt;.
    /// </summary>
    protected virtual ResourceFieldPropertyDescriptorBase<TObject> CoreToIndexed(int index)
    {
      return (ResourceFieldPropertyDescriptorBase<TObject>)this.ToIndexed<int>(index);
    }

    #endregion
    #region Internal Methods

    internal virtual ref ResourceFieldCollectionBuffer GetBuffer(TObject component)
    {
      throw new NotImplementedException();
    }

    #endregion

    #region Overridden Members

    /// <summary>
    /// Values exist only for a concrete field position. An unindexed descriptor has no value slot.
    /// </summary>
    protected sealed override bool CoreSupportsValue()
    {
      return this.CoreHasFieldIndex();
    }

    #endregion
    #region Protected - Methods

    /// <summary>
    /// An unindexed descriptor returns the generic ResourceField text without checking the context.
    /// An indexed one validates the context and uses the Name of the field definition at its
    /// position.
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
    /// The field counts as undefined when its index is at or past the context's definition count.
    /// For example, index 3 with 3 definitions is undefined. An unindexed descriptor is never
    /// undefined.
    /// </summary>
    protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
    {

      int? index = this.FieldIndex;

      return BOPropertyAttribute.Fixed(index.HasValue && index.Value >= this.InternalGetFieldDefinitions(context).Count);

    }

    /// <summary>
    /// Empty values pass. A non-empty value must have, as its Parent, this field's own definition
    /// object, compared by reference, so an entry from another field's list raises InvalidValue.
    /// </summary>
    protected override void EnsureValidValue(TObject component, BOPropertyValue<IResourceFieldStandardValue> value)
    {

      base.EnsureValidValue(component, value);

      if(value.IsEmpty)
        return;

      IResourceFieldStandardValue item = value.Value;

      if(!ReferenceEquals(item.Parent, this.InternalGetFieldDefinition(component))) // expected resource field owner
        throw BOPropertyExceptions.InvalidValue(component, this, item, AssertionMessage.ValueNotFromSameResourceFieldList.Value, false);

    }

    /// <summary>
    /// Reads the buffer slot at this descriptor's position and wraps it as a property value.
    /// </summary>
    protected override BOPropertyValue<IResourceFieldStandardValue> CoreGetValue(TObject component)
    {
      return BOPropertyValue.ToPropertyValue(this.GetBuffer(component).GetValue(this.FieldIndex.Value));
    }

    /// <summary>
    /// Stores value.Value in the component's buffer slot at this descriptor's position.
    /// </summary>
    protected override void CoreSetValue(TObject component, BOPropertyValue<IResourceFieldStandardValue> value)
    {
      this.GetBuffer(component).SetValue(this.FieldIndex.Value, value.Value);
    }

    #endregion

  }
}
