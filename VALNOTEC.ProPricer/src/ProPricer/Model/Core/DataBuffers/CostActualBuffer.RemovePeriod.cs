using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  internal partial struct CostActualBuffer
  {
    /// <summary>
    /// Removes every entry of the period, direct and burden alike. Returns a value indicating if
    /// the collection has been changed as a result of this operation.
    /// </summary>
    public bool Remove(TimeFrame period)
    {
      Find(MinKey(period), out int startIndex);
      Find(MinKey(period + 1), out int endIndex);

      if (endIndex == startIndex)
        return false;

      data.RemoveRange(startIndex, endIndex - startIndex);

      OnChanged();

      return true;
    }
  }
}
