namespace VALNOTEC.ProPricer.Data
{
	public partial struct TimePeriod
	{
		/// <summary>
		/// Whether one of the two bounded periods starts right after the other ends, e.g. Jan–Mar
		/// and Apr–Jun.
		/// </summary>
		public bool IsAdjacentTo(TimePeriod other)
		{
			if (!HasStart || !HasEnd || !other.HasStart || !other.HasEnd)
				return false;
			return End.Value + 1 == other.Start.Value || other.End.Value + 1 == Start.Value;
		}
	}
}
