/*
 * Creates a ResourceIdentity from IdentityData, taking the IValidateIdentityDataService validator
 * as an argument on each call.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateResourceIdentityService
	{
		Task<ResourceIdentity> CreateAsync(IdentityData identityData, IValidateIdentityDataService validator);
	}
}
