/*
 * Tracks an auto-number counter. Value is the committed highest number, and a stack of pending
 * values, each tied to the business object that claimed it, lets Next propose a number above both.
 * Objects call AddPending when they take a number and RemovePending when they are saved or
 * discarded; passing commit raises Value. The static helpers parse and format numbers as positive
 * invariant-culture integers. Since it is a struct whose methods change its fields, it must be
 * used through a field or variable, not a copy.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Diagnostics;
  using System.Globalization;
  using System.Collections.Generic;

  using VALNOTEC.Core;
  using VALNOTEC.ProPricer.Model.General;
  using VALNOTEC.ProPricer.Data;
  using VALNOTEC.ProPricer.Data.Core;
  using VALNOTEC.ProPricer.Data.Core.DTO;
  using static VALNOTEC.ProPricer.Model.General.CustomFieldDefinition;
  using VALNOTEC.ProPricer.Model.General.Rules;
  using VALNOTEC.Core.Collections;

  struct AutoNumber
  {
    public int Value;
    PendingValueList PendingValues;

    /// <summary>
    /// Only the most recently added pending entry is considered. For example, Value 10 with a last
    /// pending value of 12 gives 12, so Next returns 13.
    /// </summary>
    int Current
    {
      get
      {
        AutoNumber.PendingValueList.Entry entry = PendingValues.Last;
        return entry == null ? Value : Math.Max(Value, entry.Value);
      }
    }

    public int Next()
    {
      return Current + 1;
    }

    public void AddPending(BusinessObject source, int value)
    {
      // Values at or below the committed Value are not recorded, since they could never raise
      // Current.
      if (value > Value)
        PendingValues.Add(source, value);
    }

    public void RemovePending(BusinessObject source, bool commit = false)
    {
      PendingValueList.Entry entry = PendingValues.Remove(source);

      // Commit only moves Value upward; a removed entry with a lower value, or no entry for
      // source, leaves it unchanged.
      if (commit && entry != null && entry.Value > Value)
        Value = entry.Value;
    }

    public static int GetValue(BusinessObject component, IBOPropertyDescriptor property, string stringValue)
    {
      if ((stringValue = stringValue?.Trim()).IsNullOrEmpty())
        throw BOPropertyExceptions.ValueRequired(component, property);

      int value;
      if (TryGetValue(stringValue, out value) == false)
        throw BOPropertyExceptions.InvalidValue(component, property, stringValue, BOPropertyExceptionMessage.InvalidAutoNumber, false);

      return value;
    }

    public static int GetValue(string stringValue)
    {
      return int.Parse(stringValue, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// NumberStyles.None accepts digits only, with no sign, spaces or separators. "42" passes,
    /// while "0", "007" and "-5" are rejected.
    /// </summary>
    public static bool TryGetValue(string stringValue, out int value)
    {
      return int.TryParse(
          stringValue,
          NumberStyles.None,
          CultureInfo.InvariantCulture,
          out value)
        && value > 0
        && stringValue[0] != '0';
    }

    public static string GetString(int value)
    {
      return value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Singly linked stack whose newest entry is Last; each entry points to the one added before
    /// it.
    /// </summary>
    [DebuggerDisplay( "Count={Count}" )]
    struct PendingValueList
    {
      public Entry Last;

      public void Add(BusinessObject source, int value)
      {
        Last = new Entry() { Source = source, Value = value, Prev = Last };
      }

      public bool Contains(BusinessObject source)
      {
        return Find(source) != null;
      }

      public Entry Find(BusinessObject source)
      {
        Entry entry = Last;
        while (entry != null && entry.Source != source)
          entry = entry.Prev;

        return entry;
      }

      /// <summary>
      /// Walks with a ref to the link that points at the current entry, starting at Last. Assigning
      /// e.Prev through that ref unlinks the match whether it is the head or deeper in the chain.
      /// Returns the removed entry, or null if source has none.
      /// </summary>
      public Entry Remove(BusinessObject source)
      {
        ref Entry entry = ref Last;

        Entry e = entry;
        while (e != null && e.Source != source)
        {
          ref Entry e_ = ref e.Prev;
          entry = ref e_;
          e = e_;
        }

        if (e != null)
          entry = e.Prev;

        return e;
      }

      #region Debugger Members

      int Count
      {
        get
        {
          int count = 0;
          for (Entry entry = Last; entry != null; entry = entry.Prev)
            count++;

          return count;
        }
      }

      IEnumerable<Entry> Items
      {
        get
        {
          for (Entry entry = Last; entry != null; entry = entry.Prev)
            yield return entry;
        }
      }

      #endregion

      [DebuggerDisplay("{Value}")]
      public sealed class Entry
      {
        public BusinessObject Source;
        public int Value;
        public Entry Prev;
      }
    }
  }
}
