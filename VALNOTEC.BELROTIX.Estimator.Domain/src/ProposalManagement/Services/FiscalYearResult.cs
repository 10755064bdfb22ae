/*
 * Immutable holder of a validate flag, an optional position to validate and an optional increase
 * flag, all fixed at construction; Increase defaults to null.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class FiscalYearResult
    {
        public FiscalYearResult(bool validate, int? positionToValidate, bool? increase = null)
        {
            Validate = validate;
            PositionToValidate = positionToValidate;
            Increase = increase;
        }

        public bool Validate { get; private set; }
        public int? PositionToValidate { get; private set; }
        public bool? Increase { get; private set; }
    }
}
