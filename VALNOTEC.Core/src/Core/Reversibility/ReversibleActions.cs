/*
 * Records undo steps for value changes. ReversibleField<T> holds its value inline, while
 * ReversibleField<TComponent,TValue> reaches a value through getter and setter delegates. When
 * either one actually changes a value and the component exposes a reversibility service, it adds a
 * RestoreValue action holding the old value. Reversing swaps the stored and current values, so a
 * second Reverse reapplies the change. Merge compares a new restore with the previous action for
 * the same field so the two can be collapsed.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.Core.Reversibility
{
  public abstract class ReversibleAction
  {
    public ReversibleAction PrevAction;

    public abstract void Reverse();

    public virtual string Description
    {
      get
      {
        return GetType().Name;
      }
    }

    /// <summary>
    /// By default an action reports no merge with the previous one; subclasses override this to
    /// combine with prev or cancel against it.
    /// </summary>
    public virtual MergeAction Merge(ReversibleAction prev)
    {
      return MergeAction.None;
    }

    public override string ToString()
    {
      return Description;
    }
  }

  public sealed class ReversibleField<T>
  {
    public ReversibleField(IReversibleComponent component)
      : this(component, default(T))
    {
      // Empty
    }

    public ReversibleField(IReversibleComponent component, T value)
    {
      this.component = component;
      this.value = value;
    }

    public ReversibleField<T> Clone(IReversibleComponent component)
    {
      return new ReversibleField<T>(component, value);
    }

    public IReversibleComponent Component
    {
      get
      {
        return component;
      }
    }

    public T Value
    {
      get
      {
        return value;
      }

      set
      {
        SetValue(value);
      }
    }

    /// <summary>
    /// Returns false and records nothing when the new value equals the current one under the
    /// default equality comparer. Otherwise it stores the value and records the old one, but only
    /// if the component is non-null and has a service. A null component still allows the change,
    /// just without undo.
    /// </summary>
    public bool SetValue(T value)
    {
      T oldValue = this.value;
      if (Comparer.Equals(oldValue, value))
      {
        return false;
      }

      this.value = value;

      IReversibilityService reversibilityService = (component != null ? component.ReversibilityService : null);
      if (reversibilityService != null)
      {
        reversibilityService.Add(new RestoreValue(this, oldValue));
      }

      return true;
    }

    private static IEqualityComparer<T> Comparer
    {
      get
      {
        return EqualityComparer<T>.Default;
      }
    }

    private sealed class RestoreValue
      : ReversibleAction
    {
      public RestoreValue(ReversibleField<T> field, T value)
      {
        this.field = field;
        this.value = value;
      }

      /// <summary>
      /// Writes the backing field directly, bypassing SetValue, so no new action is recorded. For
      /// example, field 5 and stored 3 become field 3 and stored 5, ready for the next Reverse.
      /// </summary>
      public override void Reverse()
      {
        Algorithms.Swap(ref field.value, ref value);
      }

      /// <summary>
      /// Merges only with a RestoreValue for the same field instance. If the earlier action's saved
      /// value equals the current value, the two changes cancel and DiscardBoth is returned. For
      /// example, 1→2 then 2→1: prev holds 1 and the field is 1. Otherwise Discard is returned,
      /// since prev already holds the value from before both changes.
      /// </summary>
      public override MergeAction Merge(ReversibleAction prev)
      {
        RestoreValue restorePrev = prev as RestoreValue;
        if (restorePrev != null && restorePrev.field == field)
        {
          if (!Comparer.Equals(restorePrev.value, field.value))
          {
            return MergeAction.Discard;
          }

          return MergeAction.DiscardBoth;
        }

        return MergeAction.None;
      }

      private ReversibleField<T> field;
      private T value;
    }

    private IReversibleComponent component;
    private T value;
  }

  /// <summary>
  /// Helpers that infer T from the value or assign a new field through an out parameter.
  /// </summary>
  public static class ReversibleField
  {
    public static ReversibleField<T> Create<T>(IReversibleComponent component, T value)
    {
      return new ReversibleField<T>(component, value);
    }

    public static void Initialize<T>(out ReversibleField<T> target, IReversibleComponent component)
    {
      target = new ReversibleField<T>(component);
    }

    public static void Initialize<T>(out ReversibleField<T> target, IReversibleComponent component, T value)
    {
      target = new ReversibleField<T>(component, value);
    }
  }

  /// <summary>
  /// The target is passed on each call, so one instance can serve many components; each recorded
  /// action keeps its own target.
  /// </summary>
  public sealed class ReversibleField<TComponent, TValue>
    where TComponent : class, IReversibleComponent
  {
    public ReversibleField(string name, Func<TComponent, TValue> getValue, Action<TComponent, TValue> setValue)
    {
      this.name = name;
      this.getValue = getValue;
      this.setValue = setValue;
    }

    public string Name
    {
      get
      {
        return name;
      }
    }

    public TValue GetValue(TComponent target)
    {
      return getValue(target);
    }

    /// <summary>
    /// Reads the old value through getValue, so both the comparison and the recorded value come
    /// from the target itself. The target is dereferenced for its service, so it must not be null.
    /// </summary>
    public bool SetValue(TComponent target, TValue value)
    {
      TValue oldValue = getValue(target);
      if (Comparer.Equals(oldValue, value))
      {
        return false;
      }

      setValue(target, value);

      IReversibilityService reversibilityService = target.ReversibilityService;
      if (reversibilityService != null)
      {
        reversibilityService.Add(new RestoreValue(this, target, oldValue));
      }

      return true;
    }

    private static IEqualityComparer<TValue> Comparer
    {
      get
      {
        return EqualityComparer<TValue>.Default;
      }
    }

    public override string ToString()
    {
      return name;
    }

    private sealed class RestoreValue
      : ReversibleAction
    {
      public RestoreValue(ReversibleField<TComponent, TValue> field, TComponent component, TValue value)
      {
        this.field = field;
        this.component = component;
        this.value = value;
      }

      /// <summary>
      /// Goes through the delegates rather than a field swap; the value read before setting becomes
      /// the one held for the next Reverse.
      /// </summary>
      public override void Reverse()
      {
        TValue tmp = field.getValue(component);
        field.setValue(component, value);
        value = tmp;
      }

      /// <summary>
      /// Works like the single-field merge, except the earlier action must also target the same
      /// component, and the current value is read through getValue.
      /// </summary>
      public override MergeAction Merge(ReversibleAction prev)
      {
        RestoreValue restorePrev = prev as RestoreValue;
        if (restorePrev != null && restorePrev.field == field && restorePrev.component == component)
        {
          if (!Comparer.Equals(restorePrev.value, field.getValue(component)))
          {
            return MergeAction.Discard;
          }

          return MergeAction.DiscardBoth;
        }

        return MergeAction.None;
      }

      private ReversibleField<TComponent, TValue> field;
      private TComponent component;
      private TValue value;
    }

    private string name;
    private Func<TComponent, TValue> getValue;
    private Action<TComponent, TValue> setValue;
  }
}
