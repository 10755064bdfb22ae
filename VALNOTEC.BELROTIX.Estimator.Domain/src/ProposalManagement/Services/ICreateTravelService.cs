/*
 * Creates a Travel from its aggregate info and a CreateTravelInfo bundle, asynchronously.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateTravelService
	{
		Task<Travel> CreateAsync(TravelAggregateInfo aggregateInfo, CreateTravelInfo info);
	}
}
