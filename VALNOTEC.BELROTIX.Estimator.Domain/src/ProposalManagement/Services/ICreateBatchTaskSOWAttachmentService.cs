/*
 * Creates several task SOW attachments for the task whose id is taskId in one call, and returns a
 * BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchTaskSOWAttachmentService
	{
		Task<BatchDomainResult> CreateBatchAsync(EntityId taskId, CreateInnerBatchTaskSOWAttachmentData[] attachments);
	}
}
