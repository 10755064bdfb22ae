namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Checks the identity data given for a travel.
    /// </summary>
    public interface IValidateTravelIdentityDataService : IValidateIdentityDataService
    {
    }
}
