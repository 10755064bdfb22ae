/*
 * Creates a LocalResourceCustomField for a proposal id from typed name and sort-order values.
 * isProposal defaults to true when the caller leaves it out.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateLocalResourceCustomFieldService
	{
		Task<LocalResourceCustomField> CreateAsync(EntityId proposal, LocalResourceCustomFieldName name, LocalResourceCustomFieldSortOrder sortOrder, bool isProposal = true);
	}
}
