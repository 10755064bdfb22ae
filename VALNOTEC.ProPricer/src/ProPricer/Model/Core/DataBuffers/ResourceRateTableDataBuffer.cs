/*
 * Adds an OriginalName string to the rate table state; the Equals here leaves that name out and
 * applies only the rate table comparison.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using System;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public abstract class ResourceRateTableDataBuffer : RateTableDataBuffer
	{
		internal string OriginalName;

		internal ResourceRateTableDataBuffer() { }

		internal static bool Equals(ResourceRateTableDataBuffer x, ResourceRateTableDataBuffer y)
		{
			return RateTableDataBuffer.Equals(x, y);
		}
	}
}
