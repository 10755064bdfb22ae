/*
 * Records, for one proposal, which optional data server it is integrated with, as an aggregate
 * root identified separately from the proposal. Every construction path runs through the private
 * constructor, which requires a proposal id and turns a null data server into an empty
 * OptionalName. GetSnapshot flattens the state for storage, and Factory.CreateFrom rebuilds it by
 * wrapping the stored data server value back into an OptionalName.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ProposalIntegrationInfo : AggregateRoot
    {
        private EntityId proposal;
        private OptionalName dataServer;

        private ProposalIntegrationInfo(EntityId id, EntityId proposal, OptionalName dataServer)
                : base(id)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException("proposal");
            }
            this.proposal = proposal;

            // Substituting an empty OptionalName lets HasDataServer read dataServer without a null
            // check.
            this.dataServer = dataServer ?? new OptionalName(null);
        }

        public EntityId Proposal { get { return proposal; } }

        public bool HasDataServer
        {
            get { return dataServer.HasValue; }
        }

        public OptionalName DataServer
        {
            get { return this.dataServer; }
        }

        public void Update(OptionalName dataServer)
        {
            // The assignment is skipped only when a server is already set and the new one compares
            // equal; otherwise the argument replaces the stored value.
            if (HasDataServer && this.dataServer == dataServer)
            {
                return;
            }
            this.dataServer = dataServer;
        }

        public ProposalIntegrationInfoSnapshot GetSnapshot()
        {
            // The data server is stored as its raw Value, which CreateFrom wraps back into an
            // OptionalName.
            return new ProposalIntegrationInfoSnapshot
            {
                Id = this.id,
                Proposal = this.proposal,
                DataServer = this.dataServer?.Value
            };
        }

        public static class Factory
        {
            public static ProposalIntegrationInfo Create(EntityId id, EntityId proposal, OptionalName dataServer)
            {
                return new ProposalIntegrationInfo(id, proposal, dataServer);
            }

            public static ProposalIntegrationInfo CreateFrom(ProposalIntegrationInfoSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException("snapshot");
                }

                var dataServer = new OptionalName(snapshot.DataServer);

                return new ProposalIntegrationInfo(snapshot.Id, snapshot.Proposal, dataServer);
            }

            public static ProposalIntegrationInfo CopyFrom(ProposalIntegrationInfo source, EntityId id, EntityId proposalId)
            {
                if (source == null)
                {
                    throw new ArgumentNullException("source");
                }

                // Keeps the source's data server but attaches it to the new id and proposal.
                return new ProposalIntegrationInfo(id, proposalId, source.DataServer);
            }

            /// <summary>
            /// Takes the same path as Create.
            /// </summary>
            public static ProposalIntegrationInfo Import(EntityId id, EntityId proposal, OptionalName dataServer)
            {
                return new ProposalIntegrationInfo(id, proposal, dataServer);
            }
        }
    }
}
