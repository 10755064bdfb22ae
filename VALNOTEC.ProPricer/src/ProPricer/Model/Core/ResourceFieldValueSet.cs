/*
 * Base for per-component sets keyed by resource field definitions, where each field position holds
 * one TValue. The indexers accept a position, a definition or a field name. They, Count and Clear
 * open the parent component's synchronization scope, check that the entity is accessible, validate
 * the key, and then call the abstract GetFieldValue, SetFieldValue or ClearValue of a subclass.
 * Count and the valid positions come from Definitions, so the set follows the definition
 * collection. Enumeration uses the ICoreEnumerable members and yields definition/value pairs by
 * position.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Diagnostics;

using global::VALNOTEC.Core.Collections;

using global::VALNOTEC.ProPricer.Data;
using global::VALNOTEC.ProPricer.Model.General;

using static global::System.FormattableString;

namespace VALNOTEC.ProPricer.Model.Core
{
  [DebuggerDisplay("Count = {Count}")]
  public abstract class ResourceFieldValueSet<TEntity, TParent, TValue>
    : IResourceFieldValueSet<TParent, TValue>, IResourceFieldValueSet<TValue>, ICoreEnumerable<KeyValuePair<IResourceFieldDefinition, TValue>>
    where TEntity : IBOComponent
    where TParent : IBOComponent
  {
    #region Protected - Fields

    /// <summary>
    /// TEntity can differ from TParent. Accessibility is checked on the entity from GetEntity,
    /// while synchronization scopes are opened on Parent.
    /// </summary>
    protected readonly TParent parent;

    #endregion
    #region Construction

    protected ResourceFieldValueSet(TParent parent)
    {
      this.parent = parent;
    }

    #endregion
    #region Properties

    public TParent Parent
    {
      get { return parent; }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    object IResourceFieldValueSet<TValue>.Parent
    {
      get { return parent; }
    }

    public abstract IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions
    {
      get;
    }

    #endregion
    #region Protected - Members

    protected abstract TValue GetFieldValue(int fieldIndex);

    protected abstract void SetFieldValue(int fieldIndex, TValue value);

    protected abstract void ClearValue(int fieldIndex);

    protected abstract TEntity GetEntity();

    protected abstract bool ValueEquals(TValue x, TValue y);

    /// <summary>
    /// Opened on the parent's component. The callers hold it across both the accessibility check
    /// and the field access.
    /// </summary>
    protected Workspace.SynchronizationScope OpenSynchronizationScope()
    {
      return this.Parent.Component.OpenSynchronizationScope();
    }

    #endregion
    #region Private - Members

    private void EnsureIsAccessible()
    {
      this.GetEntity().Component.EnsureIsAccessible();
    }

    /// <summary>
    /// The valid range is 0 to CoreCount - 1. For example, with 4 definitions, indexes 0 to 3 pass
    /// and 4 throws IndexOutOfRangeException.
    /// </summary>
    private void EnsureValidFieldIndex(int fieldIndex)
    {

      if(fieldIndex < 0 || fieldIndex >= this.CoreCount)
        throw new IndexOutOfRangeException();

    }

    /// <summary>
    /// The definition must belong to this set's own Definitions instance, compared by reference. A
    /// null field yields a null parent collection and also throws KeyNotFoundException.
    /// </summary>
    private void EnsureValidField(IResourceFieldDefinition field)
    {

      if(!ReferenceEquals(field?.ParentCollection, this.Definitions))
        throw new KeyNotFoundException();

    }

    /// <summary>
    /// The name is resolved through Definitions.Find. When no definition is found,
    /// KeyNotFoundException is thrown.
    /// </summary>
    private IResourceFieldDefinition GetField(string name)
    {

      IResourceFieldDefinition result = this.Definitions.Find(name);

      if(result == null)
        throw new KeyNotFoundException();

      return result;

    }

    #endregion

    /// <summary>
    /// This is the public count, taken under the scope after the accessibility check. CoreCount is
    /// the unchecked form used inside the class and by the enumerator.
    /// </summary>
    public int Count
    {
      get
      {

        using(this.OpenSynchronizationScope())
        {

          this.EnsureIsAccessible();
          return this.CoreCount;

        }

      }

    }

    /// <summary>
    /// There is one value slot per definition, so the count of values is the definition count.
    /// </summary>
    internal int CoreCount
    {
      get { return this.Definitions.Count; }
    }

    /// <summary>
    /// Enumeration is delegated to CoreEnumerable, with this set as the ICoreEnumerable source.
    /// </summary>
    public CoreEnumerator<KeyValuePair<IResourceFieldDefinition, TValue>> GetEnumerator()
    {
      return CoreEnumerable.GetSafeEnumerator<KeyValuePair<IResourceFieldDefinition, TValue>>(this);
    }

    public TValue this[int fieldIndex]
    {
      get
      {

        using(this.OpenSynchronizationScope())
        {

          this.EnsureIsAccessible();
          this.EnsureValidFieldIndex(fieldIndex);

          return this.GetFieldValue(fieldIndex);

        }

      }

      set
      {

        using(this.OpenSynchronizationScope())
        {

          this.EnsureIsAccessible();
          this.EnsureValidFieldIndex(fieldIndex);

          this.SetFieldValue(fieldIndex, value);

        }

      }

    }

    /// <summary>
    /// After the ownership check, the definition's Position selects the slot.
    /// </summary>
    public TValue this[IResourceFieldDefinition field]
    {
      get
      {

        using(this.OpenSynchronizationScope())
        {

          this.EnsureIsAccessible();
          this.EnsureValidField(field);

          return this.GetFieldValue(field.Position);

        }

      }

      set
      {

        using(this.OpenSynchronizationScope())
        {

          this.EnsureIsAccessible();
          this.EnsureValidField(field);

          this.SetFieldValue(field.Position, value);

        }

      }

    }

    /// <summary>
    /// No separate range check is made here: the position comes from the definition that the name
    /// matched.
    /// </summary>
    public TValue this[string fieldName]
    {
      get
      {

        using(this.OpenSynchronizationScope())
        {

          this.EnsureIsAccessible();

          return this.GetFieldValue(this.GetField(fieldName).Position);

        }

      }

      set
      {

        using(this.OpenSynchronizationScope())
        {

          this.EnsureIsAccessible();
          this.SetFieldValue(this.GetField(fieldName).Position, value);

        }

      }

    }

    #region Interface Members

    /// <summary>
    /// Clears each position in order, within one scope.
    /// </summary>
    public void Clear()
    {

      using(this.OpenSynchronizationScope())
      {

        this.EnsureIsAccessible();

        for(int i = 0; i < this.CoreCount; i++)
          this.ClearValue(i);

      }

    }

    #endregion
    #region Interface Members - IEnumerable

    IEnumerator<KeyValuePair<IResourceFieldDefinition, TValue>> IEnumerable<KeyValuePair<IResourceFieldDefinition, TValue>>.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion
    #region Interface Members - ICoreEnumerable

    /// <summary>
    /// Builds the pair at a position without any range or accessibility check of its own.
    /// </summary>
    KeyValuePair<IResourceFieldDefinition, TValue> ICoreEnumerable<KeyValuePair<IResourceFieldDefinition, TValue>>.CoreGetAt(int position)
    {
      return new KeyValuePair<IResourceFieldDefinition, TValue>(this.Definitions[position], this.GetFieldValue(position));
    }

    Workspace.SynchronizationScope ICoreEnumerable.OpenSynchronizationScope()
    {
      return this.OpenSynchronizationScope();
    }

    void ICoreEnumerable.EnsureIsAccessible()
    {
      this.EnsureIsAccessible();
    }

    /// <summary>
    /// No stamp or data is recorded, and ValidateEnumerator accepts anything, so this set gives the
    /// enumerator no change detection.
    /// </summary>
    void ICoreEnumerable.InitializeEnumerator(ref int dataStamp, ref object data) { }

    bool ICoreEnumerable.ValidateEnumerator(int dataStamp, object data)
    {
      return true;
    }

    int ICoreEnumerable.CoreCount
    {
      get { return this.CoreCount; }
    }

    #endregion
  }
}
