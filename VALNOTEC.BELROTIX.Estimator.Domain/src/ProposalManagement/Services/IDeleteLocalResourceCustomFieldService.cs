/*
 * Deletes a LocalResourceCustomField and takes an onDelete callback that receives such a field.
 * The Task alias pins the return type to System.Threading.Tasks.Task.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface IDeleteLocalResourceCustomFieldService
	{
		Task DeleteAsync(LocalResourceCustomField definition, Action<LocalResourceCustomField> onDelete);
	}
}
