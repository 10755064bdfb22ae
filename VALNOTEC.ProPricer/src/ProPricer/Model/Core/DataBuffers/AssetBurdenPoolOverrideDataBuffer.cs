/*
 * Stores one burden pool's override for a time period, with land, building and equipment values
 * that are each nullable and may stay unset. The pool reference is assigned through
 * SetReferenceField, and the debugger steps over its accessors.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class AssetBurdenPoolOverrideDataBuffer : BODataBuffer
	{
		private BurdenPool burdenPool;
		internal TimePeriod Period;
		internal double? Land;
		internal double? Building;
		internal double? Equipment;

		internal BurdenPool BurdenPool
		{
			[DebuggerStepThrough]
			get => burdenPool;
			[DebuggerStepThrough]
			set => this.SetReferenceField(ref burdenPool, value);
		}

		private AssetBurdenPoolOverrideDataBuffer() { }
	}
}
