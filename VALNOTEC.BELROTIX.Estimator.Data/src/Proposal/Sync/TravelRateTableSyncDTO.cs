/*
 * Top of the travel rate sync data: a named table with days-per-week and days-per-month settings,
 * four rental car rate and quantity switches, a timescale, and its elements, each holding its own
 * expense rows.
 */
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
	public class TravelRateTableSyncDTO
	{
		//--- Full state.
		public StandardName Name;

		public StandardText Description;
		
		public DaysPerWeek DaysPerWeek;

		public DaysPerMonth DaysPerMonth;

		public bool EnableWeeklyRentalCarRate;
		
		public bool EnableWeeklyRentalCarQty;
		
		public bool EnableMonthlyRentalCarRate;
		
		public bool EnableMonthlyRentalCarQty;
		
		public TimeUnit Timescale;
		
		/// <summary>
		/// Initialised to an empty list, so elements can be added without a null check.
		/// </summary>
		public IList<TravelRateElementSyncDTO> Elements = new List<TravelRateElementSyncDTO>();
	}
}
