/*
 * Aggregate holding the free-text notes of one proposal, keyed by its own id and by the proposal's
 * id, which must be non-null. The notes change only through UpdateText, and GetSnapshot and
 * Factory.CreateFrom convert them to and from the persisted snapshot shape. The Factory builds
 * empty notes (Create and Import do the same thing), rebuilds them from a snapshot, or copies a
 * source's text under a new id and proposal.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class ProposalNotes : AggregateRoot
	{
		private EntityId proposal;
		private string notes;

		private ProposalNotes(EntityId id, EntityId proposal)
			: base(id)
		{
			if (proposal == null)
				throw new ArgumentNullException(nameof(proposal));

			this.proposal = proposal;
		}

		public void UpdateText(string text)
		{
			// Strings compare ordinally here, so setting identical text, or null when the notes
			// are already null, returns without raising the change notification.
			if (text == notes)
				return;

			notes = text;
			RaiseOnChanged();
		}

		public ProposalNotesSnapshot GetSnapshot()
		{
			var snapshot = new ProposalNotesSnapshot
			{
				Id = id,
				Proposal = proposal,
				Notes = notes,
			};
			return snapshot;
		}

		public static class Factory
		{
			public static ProposalNotes Create(EntityId id, EntityId proposal)
			{
				return new ProposalNotes(id, proposal);
			}

			public static ProposalNotes CreateFrom(ProposalNotesSnapshot snapshot)
			{
				if (snapshot == null)
					throw new ArgumentNullException(nameof(snapshot));

				var notes = new ProposalNotes(snapshot.Id, snapshot.Proposal)
				{
					notes = snapshot.Notes
				};

				return notes;
			}

			public static ProposalNotes CopyFrom(ProposalNotes source, EntityId id, EntityId proposal)
			{
				var notes = new ProposalNotes(id, proposal)
				{
					notes = source.notes
				};

				return notes;
			}

			public static ProposalNotes Import(EntityId id, EntityId proposal)
			{
				return new ProposalNotes(id, proposal);
			}
		}
	}
}
