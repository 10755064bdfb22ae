/*
 * Builds a TravelEstimate from a value keyed by a plain amount, a DateTime period or an int
 * position. Each overload also takes days and people, whose one-day, one-person defaults are in
 * TravelDefaults.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateTravelEstimateService
	{
		Task<TravelEstimate> CreateAsync(TravelEstimateAggregateInfo aggregateInfo, double amount, double days, short people);
		Task<TravelEstimate> CreateAsync(TravelEstimateAggregateInfo aggregateInfo, DateTime period, double value, double days, short people);
		Task<TravelEstimate> CreateAsync(TravelEstimateAggregateInfo aggregateInfo, int position, double value, double days, short people);
	}
}
