/*
 * Turns an imported ProposalTravel record into a ProposalTravelInfo entity for the given proposal,
 * stores it and returns it. Import checks its arguments and has GetTravelDefaults convert the raw
 * per-car, formula and per-diem values into typed defaults. It then builds the entity through its
 * factory, resolves the repository from the service provider and creates the record there.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
	/// <summary>
	/// Imports <see cref="ProposalTravelInfo"/>.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public sealed class ImportProposalTravelInfoService : IImportProposalTravelInfoService
	{
		/// <summary>
		/// Used to resolve the repository at import time rather than holding it for the service's
		/// lifetime.
		/// </summary>
		private readonly IServiceProvider provider;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="provider"><see cref="IServiceProvider"/></param>
		public ImportProposalTravelInfoService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
		}

		/// <inheritdoc />
		public ProposalTravelInfo Import(ProposalTravel proposalTravelInfo, EntityId proposalId)
		{
			if (proposalTravelInfo == null)
			{
				throw new ArgumentNullException(nameof(proposalTravelInfo));
			}

			if (proposalId == null)
			{
				throw new ArgumentNullException(nameof(proposalId));
			}

			ProposalTravelInfoDefaults travelInfoDefaults = GetTravelDefaults(proposalTravelInfo);

			// The entity keeps the source record's Id rather than getting a new one.
			ProposalTravelInfo travelInfo = ProposalTravelInfo.Factory.Import(proposalTravelInfo.Id, proposalId, travelInfoDefaults);

			IProposalTravelInfoRepository repository = provider.GetService<IProposalTravelInfoRepository>();
			repository.Create(travelInfo);

			return travelInfo;
		}

		private ProposalTravelInfoDefaults GetTravelDefaults(ProposalTravel travelInfo)
		{
			// AsEnum gives a nullable result, so .Value throws when no member is found for the
			// stored formula. The three per-diem values are cast straight to PerDiemRateFactor.
			var defaults = new ProposalTravelInfoDefaults
			{
				PeoplePerCar = new TravelInfoPeoplePerCar(travelInfo.PeoplePerCar),
				MiscQtyFormula = EnumUtils.AsEnum<TravelMiscQtyFormula>(travelInfo.MiscQtyFormula).Value,
				PerDiemFirstDayPercent =  (PerDiemRateFactor)travelInfo.PerDiemFirstDayPercent,
				PerDiemLastDayPercent =  (PerDiemRateFactor)travelInfo.PerDiemLastDayPercent,
				PerDiemSingleDayPercent =  (PerDiemRateFactor)travelInfo.PerDiemSingleDayPercent,
			};

			return defaults;
		}
	}
}
