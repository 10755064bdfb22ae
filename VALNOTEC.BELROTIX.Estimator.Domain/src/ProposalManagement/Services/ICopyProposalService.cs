/*
 * Shares ICopyPBSService's signature. It turns a user, the source and target proposals and a
 * sequence of CopyResults into an array of DomainEvents, with no async work.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyProposalService
	{
		DomainEvent[] GenerateCopyDomainEvents(User user, Proposal sourceProposal, Proposal targetProposal, IEnumerable<CopyResult> results);
	}
}
