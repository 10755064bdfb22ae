using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
	/// <summary>
	/// Holds target information about when the proposal is imported.
	/// </summary>
	public class ImportTargetInfo
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ImportTargetInfo(Proposal proposal, ProposalGeneralInfo generalInfo, CurveLibrary curveLibrary,
						TravelExpenseLibrary expenseLibrary, TravelRateTable travelRateTable)
		{
			// Proposal, general info, curve library and expense library are all required and throw
			// on null.
			Proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
			GeneralInfo = generalInfo ?? throw new ArgumentNullException(nameof(generalInfo));
			CurveLibrary = curveLibrary ?? throw new ArgumentNullException(nameof(curveLibrary));
			TravelExpenseLibrary = expenseLibrary ?? throw new ArgumentNullException(nameof(expenseLibrary));
			// The travel rate table is the one optional target item; a null here is read through
			// HasTravelRateTable.
			TravelRateTable = travelRateTable;
		}

		/// <summary>
		/// Setters are private, so these values stay as given at construction.
		/// </summary>
		public Proposal Proposal { get; private set; }
		
		public ProposalGeneralInfo GeneralInfo { get; private set; }

		public CurveLibrary CurveLibrary { get; private set; }
		
		public TravelExpenseLibrary TravelExpenseLibrary { get; private set; }
		
		public TravelRateTable TravelRateTable { get; private set; }

		/// <summary>
		/// Indicates whether the proposal has a travel rate table entity in the target library.
		/// </summary>
		public bool HasTravelRateTable => TravelRateTable != null;
	}
}
