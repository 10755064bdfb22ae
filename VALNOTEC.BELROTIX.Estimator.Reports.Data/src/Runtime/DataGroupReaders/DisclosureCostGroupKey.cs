/*
 * Group key for a disclosure cost, identified by proposal id plus name. Keys order by proposal id
 * first and fall back to the base name comparison only when the ids are equal.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
	public class DisclosureCostGroupKey: NameGroupKey
	{
		public DisclosureCostGroupKey(Guid proposal, string name): base(name)
		{
			this.ProposalId = proposal;
		}

		public Guid ProposalId { get; }

		protected override int CompareToCore(GroupKey other)
		{
			DisclosureCostGroupKey value = other as DisclosureCostGroupKey;
			// A key of any other type gets -1, so this key always compares as less than it. The
			// proposal id is never consulted in that case.
			if (value == null)
			{
				return -1;
			}
			int result = this.ProposalId.CompareTo(value.ProposalId);
			if (result == 0)
			{
				result = base.CompareToCore(value);
			}
			return result;
		}

		protected override string ToStringCore()
		{
			return $"{ProposalId}: {Name}";
		}
	}
}
