namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Checks the identity data given for a resource alias.
    /// </summary>
    public interface IValidateAliasIdentityDataService : IValidateIdentityDataService
    {
    }
}
