/*
 * Options for copying a travel rate table: whether elements are copied, and an optional filter
 * picking which ones.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.Operations
{
	public class TravelRateTableCopyOptions : CopyOptions
	{
		public readonly static TravelRateTableCopyOptions Default = new TravelRateTableCopyOptions();

		public bool Elements = true;
		public Func<TravelRateTableElement, bool> ElementFilter;
	}
}
