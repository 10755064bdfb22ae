using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services.PPImplementation
{
    /// <summary>
    /// The curves every proposal library holds; the even curve spreads an amount in equal parts.
    /// </summary>
    public sealed class SystemCurveDefinition
    {
        public static readonly SystemCurveDefinition CurveEven = new SystemCurveDefinition(new CurveKey("EVEN", CurveType.System));

        private SystemCurveDefinition(CurveKey key)
        {
            Key = key;
        }

        public CurveKey Key { get; }
    }
}
