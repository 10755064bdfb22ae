/*
 * Options for copying an escalation rate table: whether its elements are copied, and an optional
 * predicate picking which elements go.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.Operations
{
	public class EscalationRateTableCopyOptions : CopyOptions
	{
		public readonly static EscalationRateTableCopyOptions Default = new EscalationRateTableCopyOptions();

		public bool Elements = true;
		public Func<EscalationRateTableElement, bool> ElementFilter;
	}
}
