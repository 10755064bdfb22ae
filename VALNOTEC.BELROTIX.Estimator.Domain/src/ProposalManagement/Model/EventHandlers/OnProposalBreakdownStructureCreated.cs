namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    using System;
    using System.Threading.Tasks;
    using DomainEvents;
    using SharedKernel;
    using SharedKernel.Events;
    using SharedKernel.ValueObjects;

    /// <summary>
    /// Defines the <see cref="OnProposalBreakdownStructureCreated" />
    /// </summary>
    public sealed class OnProposalBreakdownStructureCreated : IDomainEventHandler<ProposalBreakdownStructureCreated>
    {
        /// <summary>
        /// Defines the provider
        /// </summary>
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnProposalBreakdownStructureCreated"/> class.
        /// </summary>
        /// <param name="provider">The provider<see cref="IServiceProvider"/></param>
        public OnProposalBreakdownStructureCreated(IServiceProvider provider)
        {
            // Fails at construction when no provider is given, so a handler never runs without a
            // way to resolve its repositories.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// The HandleAsync
        /// </summary>
        /// <param name="event">The event<see cref="ProposalBreakdownStructureCreated"/></param>
        /// <param name="context">The context<see cref="IDomainContext"/></param>
        /// <returns>The <see cref="Task{DomainEventResponse}"/></returns>
        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureCreated @event, IDomainContext context)
        {
            var pbsBoeRepository = provider.GetService<IPBSBOERepository>();

            // The basis-of-estimate record gets a fresh id and is keyed to the breakdown item's
            // id, so there is one per created item.
            var pbsBoe = PBSBOE.Factory.Create(EntityId.NextId(), @event.PBS.Id);

            // Each create is awaited before the next starts, so the statement-of-work record is
            // written only after the basis-of-estimate record succeeded.
            await pbsBoeRepository.CreateAsync(pbsBoe);

            var pbsSowRepository = provider.GetService<IPBSSOWRepository>();

            var pbsSow = PBSSOW.Factory.Create(EntityId.NextId(), @event.PBS.Id);

            await pbsSowRepository.CreateAsync(pbsSow);

            // Both new records go back in the response in the same order they were created.
            return new DomainEventResponse(pbsBoe, pbsSow);
        }
    }
}
