/*
 * Copies one PBSBOEAttachment onto the entity whose id is targetPBS and returns the resulting
 * attachment asynchronously.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyPBSBOEAttachmentService
	{
		Task<PBSBOEAttachment> CopyAsync(PBSBOEAttachment sourceAttachment, EntityId targetPBS);
	}
}
