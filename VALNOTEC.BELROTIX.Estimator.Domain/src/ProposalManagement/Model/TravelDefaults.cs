/*
 * Defaults for a new travel estimate: one day, one person and zero mileage quantity, with people
 * and mileage stored as short.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public static class TravelDefaults
	{
		public const double DefaultTravelEstimateDays = 1.0;
		public const short DefaultTravelEstimatePeople = 1;
		public const short DefaultTravelEstimateMileageQty = 0;
	}
}
