/*
 * Byte-backed estimate kind; by declaration order Resource is 0 and Travel is 1.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public enum EstimateType : byte
    {
        Resource,
        Travel
    }
}
