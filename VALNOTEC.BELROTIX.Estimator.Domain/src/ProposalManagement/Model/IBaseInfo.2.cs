using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Id is nullable; Conflicted flags an entry that clashes with existing data.
    /// </summary>
    public interface IBaseInfo
    {
        NullableId Id { get; }

        bool Conflicted { get; }
    }
}
