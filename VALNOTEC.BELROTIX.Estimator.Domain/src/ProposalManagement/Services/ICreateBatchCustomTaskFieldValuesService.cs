/*
 * Creates an array of custom task field values under one definition Guid and reports the outcome
 * as a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchCustomTaskFieldValuesService
	{
		Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchCustomTaskFieldValueData[] values, Guid definitionId);
	}
}
