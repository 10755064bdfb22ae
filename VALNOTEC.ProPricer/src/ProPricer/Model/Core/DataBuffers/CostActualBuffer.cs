/*
 * Keeps cost actual amounts as key/value pairs in a deque that stays sorted by CostActualKey.
 * Every lookup, insert and removal goes through a binary search, which returns either the matching
 * index or the insertion point. The period queries depend on that order. A key built with position
 * -1 for a period is used as the start of that period's run, so Find(TimeFrame), Periods and
 * ClearOutside can treat each period as one contiguous block. Mutations bump a version counter
 * through OnChanged, and Update remaps element positions in place, merging pairs whose keys
 * collide.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  internal partial struct CostActualBuffer : ICountedEnumerable<KeyValuePair<CostActualKey, Double>>
  {
    #region "Fields"
    
    /// <summary>
    /// Sorted by key at all times; Add, SetValue and Update place entries at the index Find
    /// reports, so the binary search stays valid.
    /// </summary>
    DequeBuffer<KeyValuePair<CostActualKey, Double>> data;

    /// <summary>
    /// Change counter exposed as Version; raised by OnChanged and by Update when positions move. A
    /// buffer made by Clone starts again at zero.
    /// </summary>
    int version;
    
    #endregion

    #region "Constructors"
    
    /// <summary>
    /// The capacity only presizes the deque; the buffer starts empty.
    /// </summary>
    public CostActualBuffer(int capacity)
    {
      data = new DequeBuffer<KeyValuePair<CostActualKey, Double>>(capacity);

      version = 0;
    }
    
    #endregion

    #region "Public properties"
    
    public int Count
    {
      get { return data.Count; }
    }
    
    #endregion

    #region "GetEnumerator method"
    
    /// <summary>
    /// The public overload returns the deque's concrete enumerator; the interface versions below
    /// forward to it, so all three walk the pairs in key order.
    /// </summary>
    public DequeBuffer<KeyValuePair<CostActualKey, Double>>.Enumerator GetEnumerator()
    {
      return data.GetEnumerator();
    } 

    IEnumerator<KeyValuePair<CostActualKey, Double>> IEnumerable<KeyValuePair<CostActualKey, Double>>.GetEnumerator()
    {
      return this.GetEnumerator();
    }
      
    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
    
    #endregion

    #region "Public methods"
    
    public bool Contains(CostActualKey key)
    {
      return Find(key, out _);
    }

    /// <summary>
    /// Checks if any cost actual with the specified period is set.
    /// </summary>
    public bool Any(TimeFrame period)
    {
      return FindFirst(period, out _);
    }

    /// <summary>
    /// Checks if any burden cost actual is set.
    /// </summary>
    public bool AnyBurden()
    {
      foreach (KeyValuePair<CostActualKey, Double> pair in data)
      {
        if (pair.Key.IsBurden)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Checks if any burden cost actual with position above the BTL position is set.
    /// </summary>
    public bool AnyBurdenAboveBTL(int position)
    {
      // A negative position matches nothing, so the scan is skipped and false is returned.
      // Otherwise any burden key whose position is at most the given one matches; position 3
      // matches burden keys at positions 0 through 3.
      if (position >= 0)
      {
        foreach (KeyValuePair<CostActualKey, Double> pair in data)
        {
          CostActualKey key = pair.Key;

          if (key.IsBurden && key.Position <= position)
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Yields each distinct period once, in stored order, by emitting the current period whenever
    /// the next entry's period differs. Entries with periods A, A, B, C, C yield A, B, C. This
    /// depends on equal periods being adjacent in the sorted deque.
    /// </summary>
    public IEnumerable<TimeFrame> Periods
    {
      get
      {
        if (data.Count == 0)
          yield break;

        TimeFrame current = data[0].Key.Period;

        for (int index = 1; index < data.Count; index++)
        {
          TimeFrame next = data[index].Key.Period;

          if (current != next)
          {
            yield return current;

            current = next;
          }
        }

        yield return current;
      }
    }

    /// <summary>
    /// Spans the periods of the first and last stored entries, which are the earliest and latest
    /// under the key order; the unit comes from the first. An empty buffer gives
    /// TimePeriod.Undefined.
    /// </summary>
    public TimePeriod PeriodRange
    {
      get
      {
        int count = this.Count;

        if (count == 0)
          return TimePeriod.Undefined;

        TimeFrame first = data.GetAtFront().Key.Period;
        TimeFrame last = data.GetAtBack().Key.Period;

        return new TimePeriod(first.Unit, first, last);
      }
    }

    /// <summary>
    /// Returns -1 on a miss, discarding the insertion point that Find computes.
    /// </summary>
    public int IndexOf(CostActualKey key)
    {
      if (Find(key, out int index) == false)
        return -1;

      return index;
    }
    
    #endregion

    #region "Indexer"
    
    /// <exception cref="KeyNotFoundException"/>
    public double this[CostActualKey key]
    {
      get
      {
        if (Find(key, out int index) == false)
          throw new KeyNotFoundException();

        return data[index].Value;
      }
      set { SetValue(key, value); }
    }

    /// <summary>
    /// Positional access in key order; the index goes straight to the deque without a check here.
    /// </summary>
    public KeyValuePair<CostActualKey, double> GetAt(int index)
    {
      return data[index];
    }
    
    #endregion

    #region "Public methods"
    
    public bool TryGetValue(CostActualKey key, out double value)
    {
      if (Find(key, out int index))
      {
        value = data[index].Value;

        return true;
      }

      value = default;

      return false;
    }

    /// <exception cref="DuplicateKeyException"/>
    public void Add(CostActualKey key, double value)
    {
      // On a miss, index is the insertion point, so inserting there keeps the order; a duplicate
      // key throws before anything changes.
      if (Find(key, out int index))
        throw new DuplicateKeyException();

      data.Insert(index, KeyValuePair.Create(key, value));

      OnChanged();
    }

    /// <summary>
    /// Returns null for a missing key, matching SetValue, where null means remove.
    /// </summary>
    public double? GetValue(CostActualKey key)
    {
      if (Find(key, out int index))
        return data[index].Value;

      return null;
    }

    /// <summary>
    /// Returns a value indicating if the collection has been changed as a result of this operation.
    /// </summary>
    public bool SetValue(CostActualKey key, double? value)
    {
      // A null value removes the key, so the result is whatever Remove reports.
      if (value.HasValue == false)
        return Remove(key);

      KeyValuePair<CostActualKey, double> newPair = KeyValuePair.Create(key, value.Value);

      if (Find(key, out int index) == false)
        data.Insert(index, newPair);
      else
      {
        // Writing an identical value is not a change: it returns false and the version stays the
        // same.
        if (data[index].Value == newPair.Value)
          return false;

        data[index] = newPair;
      }

      OnChanged();

      return true;
    }

    /// <summary>
    /// Returns a value indicating if the collection has been changed as a result of this operation.
    /// </summary>
    public bool Remove(CostActualKey key)
    {
      if (Find(key, out int index) == false)
        return false;

      data.RemoveAt(index);

      OnChanged();

      return true;
    }

    /// <summary>
    /// Removes by position without any key search; this still counts as a change.
    /// </summary>
    public void RemoveAt(int index)
    {
      data.RemoveAt(index);

      OnChanged();
    }

    /// <summary>
    /// Returns a value indicating if the collection has been changed as a result of this operation.
    /// </summary>
    public bool ClearOutside(TimePeriod range, Action beforeRemoveFirst)
    {
      // Removes entries outside range in up to two passes: step 0 drops entries before the start
      // period, and step 1 drops those after the end period; an open side is skipped. Example with
      // one entry for each of periods 1 to 5 and a range of 2 to 4. Step 0 finds MinKey(2) at
      // index 1 and removes [0,1). The buffer then holds periods 2 to 5. Step 1 finds MinKey(5) at
      // index 3 and removes [3,4), leaving periods 2, 3 and 4.
      bool changed = false;

      for (int step = 0; step < 2; step++)
      {
        int startIndex, endIndex;
        
        if (step == 0)
        {
          if (range.HasStart == false)
            continue;

          startIndex = 0;

          Find(MinKey(range.Start.Value), out endIndex);
        }
        else
        {
          if (range.HasEnd == false)
            continue;

          Find(MinKey(range.End.Value + 1), out startIndex);
          
          endIndex = this.Count;
        }

        if (endIndex != startIndex)
        {
          // The callback runs at most once, just before the first removal, and not at all when
          // nothing lies outside the range.
          if (beforeRemoveFirst != null)
          {
            beforeRemoveFirst();

            beforeRemoveFirst = null;
          }

          data.RemoveRange(startIndex, endIndex - startIndex);

          // The version is bumped once per call, even when both passes remove entries.
          if (changed == false)
          {
            OnChanged();
            
            changed = true;
          }
        }
      }

      return changed;
    }

    public bool Clear()
    {
      // Clearing an empty buffer reports no change and leaves the version untouched.
      if (Count == 0)
        return false;

      data.Clear();

      OnChanged();

      return true;
    }

    public void EnsureCapacity(int minCapacity)
    {
      data.EnsureCapacity(minCapacity);
    }

    public IEnumerable<KeyValuePair<CostActualKey, double>> Find(TimeFrame period)
    {
      // The search with MinKey lands on the first entry of this period, or where it would be; the
      // loop then walks forward until the period changes.
      Find(MinKey(period), out int index);

      while (index < data.Count)
      {
        KeyValuePair<CostActualKey, double> pair = data[index];

        if (pair.Key.Period != period)
          break;

        yield return pair;

        index++;
      }
    }

    /// <summary>
    /// Both buffers are sorted by key, so comparing pairs index by index is enough; values use
    /// exact double equality.
    /// </summary>
    public bool Equals(CostActualBuffer other)
    {
      if (data.Count != other.data.Count)
        return false;

      for (int index = 0; index < data.Count; index++)
      {
        if (data[index].Key.Equals(other.data[index].Key) == false ||
            data[index].Value != other.data[index].Value)
          return false;
      }

      return true;
    }

    /// <summary>
    /// Only the deque is carried over, as a clone; the new buffer's version starts at zero.
    /// </summary>
    public CostActualBuffer Clone()
    {
      return new CostActualBuffer()
      {
        data = data.Clone(),
      };
    }
    
    #endregion

    #region "Internal methods"
    
    /// <summary>
    /// Remaps each entry's position through the algorithm-change context and compacts the deque in
    /// place. destinationIndex counts the entries kept so far, and those entries stay sorted in [0,
    /// destinationIndex). It never exceeds index, so writing there never overwrites an entry not
    /// yet read. Returns true, and bumps the version, only when some position changed.
    /// </summary>
    internal bool Update(IResourceAssignmentInfoContainer container, AlgorithmChangedContext context)
    {
      if (data.Count == 0)
        return false;

      int btlPosition = container.ResourceAssignmentInfo.GetBTLPosition() + 1;

      int destinationIndex = 0;

      bool positionChanged = false;

      for (int index = 0; index < data.Count; index++)
      {
        KeyValuePair<CostActualKey, double> sourcePair = data[index];

        CostActualKey key = sourcePair.Key;

        // Keys with a negative position are kept exactly as they are.
        if (key.Position >= 0)
        {
          int newPosition = context.Info.GetNewRegularElementPosition(key.Position, btlPosition);

          if (newPosition != key.Position)
          {
            positionChanged = true;

            // A negative new position drops the entry: it is not copied into the kept prefix, and
            // its slot is trimmed at the end.
            if (newPosition < 0)
              continue;

            key = new CostActualKey(key.Period, newPosition);
          }
        }

        // Searches only the kept prefix. A hit means two source keys collapsed into one, and their
        // values are summed through PPMath.Fix. For example, same-period entries at position 4
        // (10.0) and position 5 (5.0) that both map to 4 become one entry of 15.0.
        if (Find(0, destinationIndex, key, out int destinationIndex2))
        {
          data[destinationIndex2] = KeyValuePair.Create(key, PPMath.Fix(data[destinationIndex2].Value + sourcePair.Value));
        }
        else
        {
          // On a miss the pair is written at the end of the prefix and moved to the insertion
          // point from the search, which keeps the prefix sorted.
          data[destinationIndex] = KeyValuePair.Create(key, sourcePair.Value);

          data.Move(destinationIndex, destinationIndex2);

          destinationIndex++;
        }
      }

      // Trims the slots left over by dropped and merged entries.
      data.RemoveRangeFromBack(data.Count - destinationIndex);

      if (positionChanged)
        version++;

      return positionChanged;
    }
    
    #endregion

    #region "Private methods"

    /// <summary>
    /// Lookup key the period queries use to find where a period's run begins in the sorted data.
    /// </summary>
    static CostActualKey MinKey(TimeFrame period)
    {
      return new CostActualKey(period, -1);
    }
    
    /// <summary>
    /// Returns a value indicating if an item with the specified key has been found.
    /// When this method returns false, index indicates the position where a new item should be inserted.
    /// </summary>
    bool Find(CostActualKey key, out int index)
    {
      return Find(0, data.Count, key, out index);
    }

    /// <summary>
    /// Binary search over [start, end). On a hit, index is the match. On a miss, front has moved
    /// past every smaller key, so it is the insertion point. Example with keys a, c, e and a search
    /// for d: middle 1 (c &lt; d) moves front to 2; middle 2 (e &gt; d) moves back to 1; the loop
    /// ends and index is 2.
    /// </summary>
    bool Find(int start, int end, CostActualKey key, out int index)
    {
      int front = start;
      int back = end - 1;

      while (front <= back)
      {
        // Takes the midpoint without adding front and back together, which could overflow.
        int middle = front + ((back - front) >> 1);

        int compare = data[middle].Key.CompareTo(key);

        if (compare == 0)
        {
          index = middle;

          return true;
        }

        if (compare < 0)
          front = middle + 1;
        else
          back = middle - 1;
      }
      
      index = front;

      return false;
    }

    public int Version
    {
      get { return version; }
    }
    
    void OnChanged()
    {
      version++;
    }
    
    #endregion
  }
}
