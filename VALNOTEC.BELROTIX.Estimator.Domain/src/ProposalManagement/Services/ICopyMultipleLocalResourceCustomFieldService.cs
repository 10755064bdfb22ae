/*
 * Copies a sequence of LocalResourceCustomFields into a target proposal in one call. A
 * string-to-string nameMap is passed alongside, and the copies come back as one sequence.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyMultipleLocalResourceCustomFieldService
	{
		Task<IEnumerable<LocalResourceCustomField>> CopyAsync(IEnumerable<LocalResourceCustomField> source, EntityId targetProposal, Dictionary<string, string> nameMap);
	}
}
