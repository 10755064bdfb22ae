/*
 * Turns a target Proposal and the CreateResults of a creation into an array of DomainEvents,
 * synchronously, without a user or source proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Create;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateProposalFromTemplateService
	{
		DomainEvent[] GenerateCreationDomainEvents(Proposal targetProposal, IEnumerable<CreateResult> results);
	}
}
