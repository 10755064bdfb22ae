/*
 * Exposes an integer position that callers move with Increase and Decrease.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IPositionProvider
    {
        int Position { get; }

        void Increase();

        void Decrease();
    }
}
