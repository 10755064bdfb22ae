/*
 * Copies one TaskSOWAttachment onto the task whose id is targetTask and returns the resulting
 * attachment asynchronously.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyTaskSOWAttachmentService
	{
		Task<TaskSOWAttachment> CopyAsync(TaskSOWAttachment sourceAttachment, EntityId targetTask);
	}
}
