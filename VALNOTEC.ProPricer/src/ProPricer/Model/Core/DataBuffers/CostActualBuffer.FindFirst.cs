using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  internal partial struct CostActualBuffer
  {
    /// <summary>
    /// Finds the first entry of the period, direct before burden. On a miss, index is where the
    /// period's first entry would go.
    /// </summary>
    bool FindFirst(TimeFrame period, out int index)
    {
      Find(MinKey(period), out index);

      return index < data.Count && data[index].Key.Period == period;
    }
  }
}
