/*
 * Builds the array of DomainEvents for a PBS copy, synchronously. Its inputs are the acting User,
 * the source and target Proposals, and the CopyResults that were gathered.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyPBSService
	{
		DomainEvent[] GenerateCopyDomainEvents(User user, Proposal sourceProposal, Proposal targetProposal, IEnumerable<CopyResult> results);
	}
}
