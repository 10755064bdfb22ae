/*
 * Creates PBS elements from raw Guids. CreateAsync takes no parent, while CreateSubAsync also
 * takes a parent Guid. Both take an ElementName and a supportsEstimates flag.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateProposalBreakdownStructureService
	{
		Task<ProposalBreakdownStructure> CreateAsync(Guid id, Guid proposal, ElementName name, bool supportsEstimates);

		Task<ProposalBreakdownStructure> CreateSubAsync(Guid id, Guid parent, Guid proposal, ElementName name, bool supportsEstimates);
	}
}
