/*
 * Copies a Travel in two ways. CopyAsync places it under a ProposalBreakdownStructure.
 * CopyToProposalAsync instead takes aggregate info with a caller-supplied destination, identity
 * and expenses. Both take a new id and name and a copyEstimates flag.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyTravelService
	{
		Task<Travel> CopyAsync(Travel sourceTravel, ProposalBreakdownStructure pbs, EntityId targetId, StandardName targetName, bool copyEstimates);

		Task<Travel> CopyToProposalAsync(
			Travel sourceTravel,
			TravelAggregateInfo aggregateInfo,
			EntityId targetId,
			StandardName targetName,
			DestinationInfo targetDestination,
			ResourceIdentity targetIdentity,
			IEnumerable<TravelExpense> targetExpenses,
			bool copyEstimates);
	}
}
