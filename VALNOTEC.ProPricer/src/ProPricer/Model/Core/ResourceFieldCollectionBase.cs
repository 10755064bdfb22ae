/*
 * Exposes a component's resource fields as a value set whose entries are standard values from each
 * field's value list. Every read, write and clear is delegated to a property descriptor. The
 * abstract GetFieldDescriptor supplies a base descriptor, and the private overload narrows it to
 * one field position before applying it to the entity from GetEntity. The one-parameter variant is
 * for components that are their own entity.
 */
using static global::System.FormattableString;

using global::VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
  public abstract class ResourceFieldCollectionBase<TEntity, TParent>
    : ResourceFieldValueSet<TEntity, TParent, IResourceFieldStandardValue>, IResourceFieldCollection<TParent>
    where TEntity : IBOComponent
    where TParent : IBOComponent
  {
    #region Construction

    protected ResourceFieldCollectionBase(TParent parent)
      : base(parent)
    {
    }

    #endregion
    #region Protected - Members

    /// <summary>
    /// ToIndexed returns the base descriptor itself when it already points at fieldIndex, and
    /// otherwise builds an indexed one. A negative index throws IndexOutOfRangeException.
    /// </summary>
    private ResourceFieldPropertyDescriptorBase<TEntity> GetFieldDescriptor(int fieldIndex)
    {
      return this.GetFieldDescriptor().ToIndexed(fieldIndex);
    }

    protected abstract ResourceFieldPropertyDescriptorBase<TEntity> GetFieldDescriptor();

    #endregion
    #region Overridden Members

    protected override IResourceFieldStandardValue GetFieldValue(int fieldIndex)
    {
      return this.GetFieldDescriptor(fieldIndex).GetValue(this.GetEntity());
    }

    protected override void SetFieldValue(int fieldIndex, IResourceFieldStandardValue value)
    {
      this.GetFieldDescriptor(fieldIndex).SetValue(this.GetEntity(), value);
    }

    protected override void ClearValue(int fieldIndex)
    {
      this.GetFieldDescriptor(fieldIndex).ClearValue(this.GetEntity());
    }

    /// <summary>
    /// Both operands are interface-typed, so == here compares references.
    /// </summary>
    protected override bool ValueEquals(IResourceFieldStandardValue x, IResourceFieldStandardValue y)
    {
      return x == y; // resource field value is not editable, not per-instance copies
    }

    #endregion

  }

  public abstract class ResourceFieldCollectionBase<TParent> : ResourceFieldCollectionBase<TParent, TParent>
    where TParent : IBOComponent
  {
    #region Construction

    protected ResourceFieldCollectionBase(TParent parent)
      : base(parent)
    {
    }

    #endregion
    #region Overridden Members

    /// <summary>
    /// Parent and entity are the same object here, so the stored parent field is returned without
    /// any lookup.
    /// </summary>
    protected sealed override TParent GetEntity() // we don't need to cast
    {
      return this.parent;
    }

    #endregion

  }

}
