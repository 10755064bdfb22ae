/*
 * Treats breakdown items as equal by Id alone. Distinct instances with the same Id therefore share
 * one dictionary key in the text builder and roll-up maps.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class PBSComparer : IEqualityComparer<ProposalBreakdownStructure>
	{
		public static readonly PBSComparer Instance = new PBSComparer();

		public bool Equals(ProposalBreakdownStructure x, ProposalBreakdownStructure y)
		{
			return x.Id == y.Id;
		}

		public int GetHashCode(ProposalBreakdownStructure obj)
		{
			return obj.Id.GetHashCode();
		}

	}
}
