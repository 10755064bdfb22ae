using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Common shape for references that can be resolved by id and flagged as conflicted.
    /// Id is nullable; Conflicted flags an entry that clashes with existing data.
    /// </summary>
    public interface IBaseInfo
    {
        NullableId Id { get; }

        bool Conflicted { get; }
    }
}
