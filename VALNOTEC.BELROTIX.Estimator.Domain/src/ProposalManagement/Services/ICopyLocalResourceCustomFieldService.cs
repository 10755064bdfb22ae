/*
 * Copies a single LocalResourceCustomField into a target proposal. The copy gets a name and a byte
 * position chosen by the caller, and the result comes back through a Task.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyLocalResourceCustomFieldService
	{
		Task<LocalResourceCustomField> Copy(LocalResourceCustomField sourceField, EntityId targetProposal, string name, byte position);
	}
}
