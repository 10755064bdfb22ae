/*
 * Aggregate holding the text content of one proposal, keyed by its own id and by the proposal's
 * id, which must be non-null. The content changes only through UpdateContent, and GetSnapshot and
 * Factory.CreateFrom map it to and from the persisted snapshot. The Factory builds empty instances
 * (Create and Import do the same thing), rebuilds them from a snapshot, or copies a source's
 * content under a new id and proposal.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class ProposalText : AggregateRoot
	{
		private EntityId proposal;
		private string content;

		private ProposalText(EntityId id, EntityId proposal)
			: base(id)
		{
			if (proposal == null)
				throw new ArgumentNullException(nameof(proposal));

			this.proposal = proposal;
		}

		public void UpdateContent(string content)
		{
			// Strings compare ordinally here, so an identical string, or null when the content is
			// already null, returns without raising the change notification.
			if (this.content == content)
				return;

			this.content = content;
			RaiseOnChanged();
		}

		public ProposalTextSnapshot GetSnapshot()
		{
			var snapshot = new ProposalTextSnapshot
			{
				Id = id,
				Proposal = proposal,
				Content = content,
			};
			return snapshot;
		}

		public static class Factory
		{
			public static ProposalText Create(EntityId id, EntityId proposal)
			{
				return new ProposalText(id, proposal);
			}

			public static ProposalText CreateFrom(ProposalTextSnapshot snapshot)
			{
				if (snapshot == null)
					throw new ArgumentNullException(nameof(snapshot));

				var text = new ProposalText(snapshot.Id, snapshot.Proposal)
				{
					content = snapshot.Content
				};

				return text;
			}

			public static ProposalText CopyFrom(ProposalText source, EntityId id, EntityId proposal)
			{
				var text = new ProposalText(id, proposal)
				{
					content = source.content
				};

				return text;
			}

			public static ProposalText Import(EntityId id, EntityId proposal)
			{
				return new ProposalText(id, proposal);
			}
		}
	}
}
