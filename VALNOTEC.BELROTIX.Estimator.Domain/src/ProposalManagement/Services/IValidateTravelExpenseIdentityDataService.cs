namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Checks the identity data given for a travel expense.
    /// </summary>
    public interface IValidateTravelExpenseIdentityDataService : IValidateIdentityDataService
    {
    }
}
