/*
 * Three overloads build a ResourceEstimate for the given aggregate info. One takes a plain amount,
 * one a value at an int position, and one a value at a DateTime period.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateResourceEstimateService
	{
		Task<ResourceEstimate> CreateAsync(ResourceEstimateAggregateInfo aggregateInfo, double amount);
		Task<ResourceEstimate> CreateAsync(ResourceEstimateAggregateInfo aggregateInfo, int position, double value);
		Task<ResourceEstimate> CreateAsync(ResourceEstimateAggregateInfo aggregateInfo, DateTime period, double value);
	}
}
