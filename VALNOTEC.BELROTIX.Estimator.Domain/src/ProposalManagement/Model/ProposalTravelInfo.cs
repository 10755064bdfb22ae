/*
 * Aggregate holding one proposal's travel settings: people per car, a misc-quantity formula, and
 * three per-diem rate factors for a single day, the first day and the last day. New instances
 * start from a ProposalTravelInfoDefaults bundle, snapshots rebuild them, and CopyFrom clones the
 * values under a new id and proposal. Create and CopyFrom record domain events on the new
 * instance, while CreateFrom and Import record none. The Update methods only assign fields, and
 * GetSnapshot flattens the value objects to raw numbers for persistence.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	/// <summary>
	/// Bundle of starting values passed to Create and Import. Its fields are copied as they are,
	/// without checks, so any field left null stays null in the aggregate.
	/// </summary>
	public sealed class ProposalTravelInfoDefaults
	{
		public TravelInfoPeoplePerCar PeoplePerCar;
		public TravelMiscQtyFormula MiscQtyFormula;
		public PerDiemRateFactor PerDiemSingleDayPercent;
		public PerDiemRateFactor PerDiemFirstDayPercent;
		public PerDiemRateFactor PerDiemLastDayPercent;
	}

	public sealed class ProposalTravelInfo : AggregateRoot
	{
		private EntityId proposal;
		private TravelInfoPeoplePerCar peoplePerCar;
		private TravelMiscQtyFormula miscQtyFormula;
		private PerDiemRateFactor perDiemSingleDayPercent;
		private PerDiemRateFactor perDiemFirstDayPercent;
		private PerDiemRateFactor perDiemLastDayPercent;

		/// <summary>
		/// Chains to the two-argument constructor first, so a null proposal is rejected before
		/// defaults is checked.
		/// </summary>
		private ProposalTravelInfo(EntityId id, EntityId proposal, ProposalTravelInfoDefaults defaults)
			: this(id, proposal)
		{
			if (defaults == null)
				throw new ArgumentNullException(nameof(defaults));

			this.peoplePerCar = defaults.PeoplePerCar;
			this.miscQtyFormula = defaults.MiscQtyFormula;
			this.perDiemSingleDayPercent = defaults.PerDiemSingleDayPercent;
			this.perDiemFirstDayPercent = defaults.PerDiemFirstDayPercent;
			this.perDiemLastDayPercent = defaults.PerDiemLastDayPercent;
		}

		private ProposalTravelInfo(EntityId id, EntityId proposal)
			: base(id)
		{
			this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
		}

		public EntityId Proposal => proposal;

		public TravelInfoPeoplePerCar PeoplePerCar => peoplePerCar;

		/// <summary>
		/// Assigns the field only when the value differs. No change notification is raised and no
		/// event is recorded here, unlike the Factory methods that record events.
		/// </summary>
		public void Update(TravelInfoPeoplePerCar peoplePerCar)
		{
			if (this.peoplePerCar == peoplePerCar)
				return;

			this.peoplePerCar = peoplePerCar;
		}

		public TravelMiscQtyFormula MiscQtyFormula => miscQtyFormula;

		public void Update(TravelMiscQtyFormula miscQtyFormula)
		{
			if (this.miscQtyFormula == miscQtyFormula)
				return;

			this.miscQtyFormula = miscQtyFormula;
		}

		public PerDiemRateFactor PerDiemSingleDayPercent => perDiemSingleDayPercent;

		public void UpdateSingleDayPercent(PerDiemRateFactor perDiemSingleDayPercent)
		{
			if (this.perDiemSingleDayPercent == perDiemSingleDayPercent)
				return;

			this.perDiemSingleDayPercent = perDiemSingleDayPercent;
		}

		public PerDiemRateFactor PerDiemFirstDayPercent => perDiemFirstDayPercent;

		public void UpdateFirstDayPercent(PerDiemRateFactor perDiemFirstDayPercent)
		{
			if (this.perDiemFirstDayPercent == perDiemFirstDayPercent)
				return;

			this.perDiemFirstDayPercent = perDiemFirstDayPercent;
		}

		public PerDiemRateFactor PerDiemLastDayPercent => perDiemLastDayPercent;

		public void UpdateLastDayPercent(PerDiemRateFactor perDiemLastDayPercent)
		{
			if (this.perDiemLastDayPercent == perDiemLastDayPercent)
				return;

			this.perDiemLastDayPercent = perDiemLastDayPercent;
		}

		/// <summary>
		/// Reads .Value from each value-object field, so every one of them must be non-null at this
		/// point. MiscQtyFormula is passed through unchanged.
		/// </summary>
		public ProposalTravelInfoSnapshot GetSnapshot()
		{
			var snapshot = new ProposalTravelInfoSnapshot
			{
				Id = id,
				Proposal = proposal,
				PeoplePerCar = peoplePerCar.Value,
				MiscQtyFormula = miscQtyFormula,
				PerDiemSingleDayPercent = perDiemSingleDayPercent.Value,
				PerDiemFirstDayPercent = perDiemFirstDayPercent.Value,
				PerDiemLastDayPercent = perDiemLastDayPercent.Value,
			};
			return snapshot;
		}

		public static class Factory
		{
			/// <summary>
			/// Records ProposalTravelInfoCreated with the instance after the defaults have been
			/// applied.
			/// </summary>
			public static ProposalTravelInfo Create(EntityId id, EntityId proposal, ProposalTravelInfoDefaults defaults)
			{
				var travelInfo = new ProposalTravelInfo(id, proposal, defaults);
				travelInfo.Record(new ProposalTravelInfoCreated(travelInfo));
				return travelInfo;
			}

			/// <summary>
			/// The snapshot numbers become value objects again through their constructors, so the
			/// range checks run again and a stored value out of range throws here.
			/// </summary>
			public static ProposalTravelInfo CreateFrom(ProposalTravelInfoSnapshot snapshot)
			{
				var travelInfo = new ProposalTravelInfo(snapshot.Id, snapshot.Proposal)
				{
					peoplePerCar = snapshot.PeoplePerCar,
					miscQtyFormula = snapshot.MiscQtyFormula,
					perDiemSingleDayPercent = snapshot.PerDiemSingleDayPercent,
					perDiemFirstDayPercent = snapshot.PerDiemFirstDayPercent,
					perDiemLastDayPercent = snapshot.PerDiemLastDayPercent
				};

				return travelInfo;
			}

			/// <summary>
			/// Shares the source's value-object instances, whose values cannot be set from outside,
			/// and records ProposalTravelInfoCopied. Source must be non-null because its properties
			/// are read directly.
			/// </summary>
			public static ProposalTravelInfo CopyFrom(ProposalTravelInfo source, EntityId id, EntityId proposal)
			{
				var travelInfo = new ProposalTravelInfo(id, proposal)
				{
					peoplePerCar = source.PeoplePerCar,
					miscQtyFormula = source.MiscQtyFormula,
					perDiemSingleDayPercent = source.PerDiemSingleDayPercent,
					perDiemFirstDayPercent = source.PerDiemFirstDayPercent,
					perDiemLastDayPercent = source.PerDiemLastDayPercent,
				};
				travelInfo.Record(new ProposalTravelInfoCopied(travelInfo));
				return travelInfo;
			}

			/// <summary>
			/// Performs the same construction as Create but records no event.
			/// </summary>
			public static ProposalTravelInfo Import(EntityId id, EntityId proposal, ProposalTravelInfoDefaults defaults)
			{
				return new ProposalTravelInfo(id, proposal, defaults);
			}
		}
	}
}
