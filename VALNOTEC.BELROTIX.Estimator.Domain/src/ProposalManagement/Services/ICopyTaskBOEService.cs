/*
 * Copies a TaskBOE to the task identified by targetTask and returns the copy asynchronously.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyTaskBOEService
	{
		Task<TaskBOE> CopyAsync(TaskBOE source, EntityId targetTask);
	}
}
