/*
 * Copies a PBSBOE to the entity whose id is targetPBS and returns the copy asynchronously.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyPBSBOEService
	{
		Task<PBSBOE> CopyAsync(PBSBOE source, EntityId targetPBS);
	}
}
