/*
 * Exposes a component's resource field filters as a value set of ResourceFieldValueFilter. Each
 * get, set and clear is routed through the filter property descriptor indexed to that field
 * position. The abstract GetFieldDescriptor provides the base descriptor, and the private overload
 * narrows it, so writes go through the descriptor's SetValue on the entity from GetEntity. The
 * one-parameter variant uses the parent itself as the entity.
 */
using global::VALNOTEC.ProPricer.Model.General;

using static global::System.FormattableString;

namespace VALNOTEC.ProPricer.Model.Core
{
  public abstract class ResourceFieldsFilterBase<TEntity, TParent>
    : ResourceFieldValueSet<TEntity, TParent, ResourceFieldValueFilter>, IResourceFieldsFilter<TParent>
    where TEntity : IBOComponent
    where TParent : IBOComponent
  {
    #region Construction

    protected ResourceFieldsFilterBase(TParent parent)
      : base(parent)
    {
    }

    #endregion
    #region Properties

    protected abstract ResourceFieldValueFilterPropertyDescriptorBase<TEntity> GetFieldDescriptor();

    #endregion
    #region Methods

    /// <summary>
    /// ToIndexed returns the base descriptor unchanged when it already has this index. A negative
    /// index throws IndexOutOfRangeException.
    /// </summary>
    private ResourceFieldValueFilterPropertyDescriptorBase<TEntity> GetFieldDescriptor(int fieldIndex)
    {
      return this.GetFieldDescriptor().ToIndexed(fieldIndex);
    }

    #endregion
    #region Overridden Members

    protected override ResourceFieldValueFilter GetFieldValue(int fieldIndex)
    {
      return this.GetFieldDescriptor(fieldIndex).GetValue(this.GetEntity());
    }

    protected override void SetFieldValue(int fieldIndex, ResourceFieldValueFilter value)
    {
      this.GetFieldDescriptor(fieldIndex).SetValue(this.GetEntity(), value);
    }

    protected override void ClearValue(int fieldIndex)
    {
      this.GetFieldDescriptor(fieldIndex).ClearValue(this.GetEntity());
    }

    /// <summary>
    /// Uses the equality operator defined by ResourceFieldValueFilter.
    /// </summary>
    protected override bool ValueEquals(ResourceFieldValueFilter x, ResourceFieldValueFilter y)
    {
      return x == y;
    }

    #endregion
  }

  public abstract class ResourceFieldsFilterBase<TParent> : ResourceFieldsFilterBase<TParent, TParent>
    where TParent : IBOComponent
  {
    #region Construction

    protected ResourceFieldsFilterBase(TParent parent)
      : base(parent)
    {
    }

    #endregion
    #region Overridden Members

    /// <summary>
    /// Parent and entity are the same object, so the stored parent is returned directly.
    /// </summary>
    protected sealed override TParent GetEntity() // we don't need to cast
    {
      return this.parent;
    }

    #endregion
  }
}
