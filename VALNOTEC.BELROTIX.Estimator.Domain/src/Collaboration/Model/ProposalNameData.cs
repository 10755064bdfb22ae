/*
 * Mutable value type holding a proposal Name and Version, both as strings.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public struct ProposalNameData
    {
        public string Name;
        public string Version;
    }
}
