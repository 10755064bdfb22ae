/*
 * Base for resource rate tables that carry a burden rate table reference and a multi-currency
 * flag, with an equality check layered on the resource table comparison.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public abstract class BaseResourceRateTableDataBuffer : ResourceRateTableDataBuffer
	{
		private BurdenRateTable burdenRateTable;
		internal bool MultiCurrency;

		internal BurdenRateTable BurdenRateTable
		{
			get => burdenRateTable;
			set => this.SetReferenceField(ref burdenRateTable, value);
		}

		internal BaseResourceRateTableDataBuffer() { }

		internal static bool Equals(
			BaseResourceRateTableDataBuffer x, BaseResourceRateTableDataBuffer y)
		{
			// Both buffers must pass the resource table checks and share the same Master flag.
			// Only master buffers also compare burden table and multi-currency flag, so two
			// non-master buffers differing only there count as equal.
			return ResourceRateTableDataBuffer.Equals(x, y)
				&& x.GetDataFlags(CoreDataFlags.Master) == y.GetDataFlags(CoreDataFlags.Master)
				&& (!x.GetDataFlags(CoreDataFlags.Master)
					|| x.BurdenRateTable == y.BurdenRateTable
						&& x.MultiCurrency == y.MultiCurrency);
		}
	}
}
