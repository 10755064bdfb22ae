/*
 * SummaryText adds no members and is a ProposalBreakdownStructure under its own type.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	public class SummaryText : ProposalBreakdownStructure {
	}
}
