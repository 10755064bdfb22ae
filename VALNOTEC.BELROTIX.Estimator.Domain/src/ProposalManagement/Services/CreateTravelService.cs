using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Provides travel create information.
    /// </summary>
    public sealed class CreateTravelInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateTravelInfo"/> type.
        /// </summary>
        /// <param name="name">The travel name.</param>
        /// <param name="destination">The travel destination.</param>
        /// <param name="identity">The travel resource identity.</param>
        /// <param name="expenses">The travel expenses.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="name"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="destination"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="identity"/> is <c>null</c>.
        /// </exception>
        public CreateTravelInfo(StandardName name,
                                EntityId destination,
                                ResourceIdentity identity,
                                IEnumerable<Model.TravelExpense> expenses)
        {
            // Expenses may be null; only name, destination and identity are required.
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Destination = destination ?? throw new ArgumentNullException(nameof(destination));
            Identity = identity ?? throw new ArgumentNullException(nameof(identity));
            Expenses = expenses;
        }

        /// <summary>
        /// Gets the travel name.
        /// </summary>
        public StandardName Name { get; private set; }

        /// <summary>
        /// Gets the destination identifier.
        /// </summary>
        public EntityId Destination { get; private set; }

        /// <summary>
        /// Gets the <see cref="ResourceIdentity"/>.
        /// </summary>
        public ResourceIdentity Identity { get; private set; }

        /// <summary>
        /// Gets the new expenses.
        /// </summary>
        public IEnumerable<Model.TravelExpense> Expenses { get; private set; }
    }

    /// <summary>
    /// Contains Proposal and PBS instances.
    /// </summary>
    public sealed class TravelAggregateInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TravelAggregateInfo"/> class.
        /// </summary>
        /// <param name="proposal">The proposal instance.</param>
        /// <param name="pbs">The pbs instance.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="proposal"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="pbs"/> is <c>null</c>.
        /// </exception>
        public TravelAggregateInfo(Proposal proposal, ProposalBreakdownStructure pbs)
        {
            Proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            PBS = pbs ?? throw new ArgumentNullException(nameof(pbs));
        }

        /// <summary>
        /// Gets the proposal.
        /// </summary>
        public Proposal Proposal { get; private set; }

        /// <summary>
        /// Gets the proposal breakdown structure.
        /// </summary>
        public ProposalBreakdownStructure PBS { get; private set; }
    }

    /// <summary>
    /// Defines a service used to create <see cref="Travel"/> instances.
    /// </summary>
    public sealed class CreateTravelService : ICreateTravelService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateTravelService"/> type.
        /// </summary>
        /// <param name="provider">The provider instance.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="provider"/> is <c>null</c>.
        /// </exception>
        public CreateTravelService(IServiceProvider provider)
            => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        /// <inheritdoc/>
        public async Task<Travel> CreateAsync(TravelAggregateInfo aggregateInfo, CreateTravelInfo info)
        {
            if (aggregateInfo == null) { throw new ArgumentNullException(nameof(aggregateInfo)); }
            if (info == null) { throw new ArgumentNullException(nameof(info)); }
            // Guards against a breakdown structure taken from a different proposal than the one
            // the travel is created under.
            if (aggregateInfo.Proposal.Id != aggregateInfo.PBS.Proposal)
            {
                throw new ProposalMismatchException(aggregateInfo.Proposal.Id, aggregateInfo.PBS.Proposal);
            }

            var travelRepository = this.provider.GetService<ITravelRepository>();
            // Names must be unique within the breakdown structure; checking first avoids building
            // a travel that cannot be stored.
            bool exists = await travelRepository.ExistsAsync(aggregateInfo.PBS.Id, info.Name);
            if (exists) { throw new DuplicatedTravelException(info.Name); }

            var destinationRepository = this.provider.GetService<IDestinationLibraryRepository>();
            // Each proposal has its own destination library; a missing library is reported
            // separately from a missing destination.
            var library = await destinationRepository.FindByProposalAsync(aggregateInfo.Proposal.Id)
                ?? throw new DestinationLibraryDataNotFoundException(aggregateInfo.Proposal.Id);

            // The destination identifier must exist in this proposal's library, not merely as some
            // identifier.
            var destination = library.GetDestinationBy(info.Destination)
                ?? throw new DestinationNotFoundException(info.Destination);

            // The travel is built but not persisted here; the caller stores it.
            return Travel.Factory.Create(EntityId.NextId(),
                                         aggregateInfo.Proposal.Id,
                                         aggregateInfo.PBS.Id,
                                         info.Name,
                                         DestinationInfo.Create((Guid)destination.Id, false),
                                         info.Identity,
                                         info.Expenses);
        }
    }
}
