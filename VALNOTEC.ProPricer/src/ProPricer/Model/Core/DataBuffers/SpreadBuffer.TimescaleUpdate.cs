using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	internal partial class SpreadBuffer
	{
		/// <summary>
		/// Takes a new timescale and fiscal offset. Periods built from the master are built
		/// again; the amounts of a discrete spread move to the new timescale through their
		/// months: a coarser timescale sums them, a finer one shares each out evenly. Returns
		/// whether anything changed.
		/// </summary>
		internal bool Update(TimeUnit timescale, int fiscalOffset)
		{
			if (this.Timescale == timescale && this.FiscalOffset == fiscalOffset)
				return false;

			if (this.Method.IsDiscrete() && this.PeriodsBuilt)
			{
				var old = this.periods;
				var rounder = new PPMath.TotalRounder(this.Precision);
				this.periods = new AmountBuffer(old.Count);
				foreach (var p in old)
				{
					var months = new TimePeriod(p.Key, 1).ConvertTo(TimeUnit.Month).ShiftMonths(fiscalOffset - this.FiscalOffset);
					for (var month = months.Start.Value; month <= months.End.Value; month++)
					{
						var frame = new TimePeriod(month, 1).ConvertTo(timescale).Start.Value;
						this.periods.SetAmount(frame, (this.periods[frame] ?? 0) + rounder.Round(p.Value / months.Duration));
					}
				}
			}
			else
				InvalidatePeriods();

			this.Timescale = timescale;
			this.FiscalOffset = fiscalOffset;
			return UpdateVersion(true);
		}
	}
}
