/*
 * Creates an array of custom resource field values under one definition Guid and reports the
 * outcome as a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchCustomResourceFieldValuesService
	{
		Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchCustomResourceFieldValueData[] values, Guid definitionId);
	}
}
