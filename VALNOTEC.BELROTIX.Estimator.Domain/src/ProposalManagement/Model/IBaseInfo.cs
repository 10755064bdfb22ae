using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Common shape for references that can be resolved by id and flagged as conflicted.
    /// </summary>
    public interface IBaseInfo
    {
        NullableId Id { get; }

        bool Conflicted { get; }
    }
}
