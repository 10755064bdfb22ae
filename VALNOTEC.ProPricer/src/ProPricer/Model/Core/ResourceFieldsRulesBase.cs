/*
 * Exposes a component's resource field rules as a value set of ResourceFieldValueRule. Each get,
 * set and clear is routed through the rule property descriptor narrowed to that field position.
 * The abstract GetFieldDescriptor supplies the base descriptor, and the private overload calls its
 * ToIndexed with the field position. Values are then read, written or cleared on the entity from
 * GetEntity. The one-parameter variant uses the parent itself as that entity.
 */
using global::VALNOTEC.ProPricer.Model.General;

using static global::System.FormattableString;

namespace VALNOTEC.ProPricer.Model.Core
{
  public abstract class ResourceFieldsRulesBase<TEntity, TParent>
    : ResourceFieldValueSet<TEntity, TParent, ResourceFieldValueRule>, IResourceFieldsRule<TParent>
    where TEntity : IBOComponent
    where TParent : IBOComponent
  {
    #region Construction

    protected ResourceFieldsRulesBase(TParent parent)
      : base(parent)
    {
    }

    #endregion
    #region Properties

    protected abstract ResourceFieldValueRulePropertyDescriptorBase<TEntity> GetFieldDescriptor();

    #endregion
    #region Methods

    /// <summary>
    /// The descriptor returned here is the one bound to fieldIndex, which GetFieldValue,
    /// SetFieldValue and ClearValue then apply to the entity.
    /// </summary>
    private ResourceFieldValueRulePropertyDescriptorBase<TEntity> GetFieldDescriptor(int fieldIndex)
    {
      return this.GetFieldDescriptor().ToIndexed(fieldIndex);
    }

    #endregion
    #region Overridden Members

    protected override ResourceFieldValueRule GetFieldValue(int fieldIndex)
    {
      return this.GetFieldDescriptor(fieldIndex).GetValue(this.GetEntity());
    }

    protected override void SetFieldValue(int fieldIndex, ResourceFieldValueRule value)
    {
      this.GetFieldDescriptor(fieldIndex).SetValue(this.GetEntity(), value);
    }

    protected override void ClearValue(int fieldIndex)
    {
      this.GetFieldDescriptor(fieldIndex).ClearValue(this.GetEntity());
    }

    /// <summary>
    /// Uses the equality operator defined for ResourceFieldValueRule.
    /// </summary>
    protected override bool ValueEquals(ResourceFieldValueRule x, ResourceFieldValueRule y)
    {
      return x == y;
    }

    #endregion
  }

  public abstract class ResourceFieldsRulesBase<TParent> : ResourceFieldsRulesBase<TParent, TParent>
    where TParent : IBOComponent
  {
    #region Construction

    protected ResourceFieldsRulesBase(TParent parent)
      : base(parent)
    {
    }

    #endregion
    #region Overridden Members

    /// <summary>
    /// Parent and entity are the same object, so the stored parent is returned without a lookup.
    /// </summary>
    protected sealed override TParent GetEntity() // we don't need to cast
    {
      return this.parent;
    }

    #endregion
  }
}
