using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using Data_Core_DTO = VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.General
{
	public abstract partial class SpreadInfo
	{
		/// <summary>
		/// Empties a buffer: no method, curve, amount, bounds or amounts; the curve reference it
		/// held is released. Returns the buffer.
		/// </summary>
		internal SpreadBuffer Reset(SpreadBuffer buffer)
		{
			SetCurveReference(ref buffer.Curve, null);
			buffer.ClearMasterInfo();
			buffer.Period.RemoveBounds();
			buffer.ClearPeriods();
			return buffer;
		}

		/// <summary>
		/// Reads the stored spread from its data, the reverse of PushContent: the master
		/// information and the amounts of a discrete spread (periods written only because they
		/// are actual carry no amount). The fiscal year factors belong to the owner's data.
		/// </summary>
		internal virtual void UpdateContent(Data_Core_DTO.SpreadData source, CoreDataFlags flags)
		{
			var buffer = Original;
			if ((flags & CoreDataFlags.SpreadInfo) != 0)
			{
				buffer.Period = source.SpreadPeriod.GetContent(buffer.PeriodUnit);
				buffer.Method = source.Method;
				SetCurveReference(ref buffer.Curve, source.Method.IsSpread() && source.CurveId.HasValue ? Curves.Resolve(source.CurveId.Value) : null);
				buffer.Amount = source.Amount ?? 0;
				if (source.Precision.HasValue)
					buffer.Precision = source.Precision.Value;
			}

			if ((flags & CoreDataFlags.Distribution) != 0 && buffer.Method.IsDiscrete())
			{
				buffer.ClearPeriods();
				foreach (var period in source.Periods)
				{
					if (!period.IsActual || period.Amount != 0)
						buffer.SetAmount(period.Date.ToTimeFrame(buffer.Timescale), period.Amount);
				}
			}
		}
	}
}
