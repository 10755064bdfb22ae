/*
 * Creates an array of TravelExpense for a proposal from a dictionary that maps expense EntityIds
 * to their ResourceIdentity.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateTravelExpenseService
	{
		Task<TravelExpense[]> CreateAsync(EntityId proposal, IDictionary<EntityId, ResourceIdentity> expenseIdentities);
	}
}
