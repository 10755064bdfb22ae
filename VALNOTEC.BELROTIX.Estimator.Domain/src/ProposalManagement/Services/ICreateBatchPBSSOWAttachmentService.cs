/*
 * Creates several PBS SOW attachments for the entity whose id is pbsId in one call, and returns a
 * BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchPBSSOWAttachmentService
	{
		Task<BatchDomainResult> CreateBatchAsync(EntityId pbsId, CreateInnerBatchPBSSOWAttachmentData[] attachments);
	}
}
