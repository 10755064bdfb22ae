/*
 * Produces a StandardName for a task within a proposal from a requested name, asynchronously.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateUniqueTaskNameService
	{
		Task<StandardName> GenerateUniqueName(StandardName taskName, EntityId proposal);  
	}
}
